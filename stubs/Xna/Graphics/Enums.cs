// Stand-in for the XNA Framework 3.1: the graphics enumerations the game uses (values only).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>Blend factor.</summary>
    public enum Blend
    {
        Zero,
        One,
        SourceAlpha,
        InverseSourceAlpha,
        DestinationColor,
        InverseDestinationColor,
    }

    /// <summary>How source and destination are combined.</summary>
    public enum BlendFunction
    {
        Add,
        Subtract,
        ReverseSubtract,
        Min,
        Max,
    }

    /// <summary>How a buffer is used.</summary>
    [Flags]
    public enum BufferUsage
    {
        None = 0,
        Points = 1,
        WriteOnly = 2,
    }

    /// <summary>Which faces are culled.</summary>
    public enum CullMode
    {
        None,
        CullCounterClockwiseFace,
    }

    /// <summary>Size of an index.</summary>
    public enum IndexElementSize
    {
        SixteenBits,
    }

    /// <summary>Kind of primitive drawn.</summary>
    public enum PrimitiveType
    {
        PointList,
        TriangleList,
    }

    /// <summary>Whether a sprite batch saves the device state.</summary>
    public enum SaveStateMode
    {
        SaveState,
    }

    /// <summary>How SetData may touch data in use.</summary>
    public enum SetDataOptions
    {
        Discard,
    }

    /// <summary>Blending of sprites.</summary>
    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive,
    }

    /// <summary>Sprite mirroring.</summary>
    public enum SpriteEffects
    {
        None,
    }

    /// <summary>Order sprites are drawn in.</summary>
    public enum SpriteSortMode
    {
        Deferred,
        Immediate,
        BackToFront,
    }

    /// <summary>Texture addressing outside 0..1.</summary>
    public enum TextureAddressMode
    {
        Wrap,
    }

    /// <summary>Data type of a vertex element.</summary>
    public enum VertexElementFormat
    {
        Single,
        Vector2,
        Vector3,
        Vector4,
        Color,
    }

    /// <summary>Tessellation method of a vertex element.</summary>
    public enum VertexElementMethod
    {
        Default,
    }

    /// <summary>Meaning of a vertex element.</summary>
    public enum VertexElementUsage
    {
        Position,
        Normal,
        Color,
        TextureCoordinate,
    }

    /// <summary>Pixel format of a surface.</summary>
    public enum SurfaceFormat
    {
        Color,
    }
}
