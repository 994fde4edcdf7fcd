/*
 * A vertex for particle drawing that packs position, velocity, two colors and a time value into 36
 * bytes. VertexElements describes that layout so the GPU can read each field by usage and index.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RENNOTIA
{
    /// <summary>
    /// Custom vertex structure for drawing textured particles.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ParticleVertex
    {
        /// <summary>
        /// The sequential layout keeps the fields in declared order, which the byte offsets in
        /// VertexElements rely on: 0, 12, 24, 28 and 32.
        /// </summary>
        public Vector3 Position;
        /// <summary>
        /// Exposed to the shader under Normal usage, not as a separate velocity semantic.
        /// </summary>
        public Vector3 Velocity;
        /// <summary>
        /// Four packed bytes read as Color index 0; the blended particle color below is Color index
        /// 1.
        /// </summary>
        public Color Random;
        public Color Color;
        /// <summary>
        /// Read as TextureCoordinate index 1 at byte offset 32, ending the 36-byte vertex.
        /// </summary>
        public float Time;

        /// <summary>
        /// The parameters arrive in a different order from the fields, which does not affect the
        /// memory layout.
        /// </summary>
        public ParticleVertex(
            Vector3 position,
            Color color,
            float time,
            Color random,
            Vector3 velocity)
        {
            Position = position;
            Color = color;
            Time = time;
            Random = random;
            Velocity = velocity;
        }

        /// <summary>
        /// Vertices format.
        /// Defines a Xna.Framework.VertexElements for the
        /// ParticleVertices struct.
        /// </summary>
        public static readonly VertexElement[] VertexElements = new VertexElement[5]
        {
            // position float3 v0
                new VertexElement(0, 0, VertexElementFormat.Vector3,
                              VertexElementMethod.Default,
                              VertexElementUsage.Position, 0),
            // velocity float3 v1
                new VertexElement(0, sizeof(float)*3,
                              VertexElementFormat.Vector3,
                              VertexElementMethod.Default,
                              VertexElementUsage.Normal, 0),
        // random color float4 v2
                new VertexElement(0, sizeof(float)*6,
                              VertexElementFormat.Color,
                              VertexElementMethod.Default,
                              VertexElementUsage.Color, 0),
        // color float4 v3
                new VertexElement(0, sizeof(float)*6+4,
                              VertexElementFormat.Color,
                              VertexElementMethod.Default,
                              VertexElementUsage.Color, 1),
        // time float
                new VertexElement(0, sizeof(float)*6+8,
                              VertexElementFormat.Single,
                              VertexElementMethod.Default,
                              VertexElementUsage.TextureCoordinate, 1)
        };

        /// <summary>
        /// Size of one ParticleVertex, in bytes.
        /// </summary>
        public const int SizeInBytes = sizeof(float) * 7 + sizeof(byte) * 8;
    }
}
