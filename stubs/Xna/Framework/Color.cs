// Stand-in for the XNA Framework 3.1: 32-bit RGBA colour (real conversions).
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// A colour with byte channels R, G, B, A.
    /// </summary>
    public struct Color
    {
        private byte r;
        private byte g;
        private byte b;
        private byte a;

        public Color(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(byte r, byte g, byte b)
            : this(r, g, b, 255)
        {
        }

        /// <summary>
        /// From channels in 0..1 (clamped), X = red ... W = alpha.
        /// </summary>
        public Color(Vector4 v)
            : this(ToByte(v.X), ToByte(v.Y), ToByte(v.Z), ToByte(v.W))
        {
        }

        private Color(uint rgb)
            : this((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, 255)
        {
        }

        public byte R
        {
            get { return r; }
            set { r = value; }
        }

        public byte G
        {
            get { return g; }
            set { g = value; }
        }

        public byte B
        {
            get { return b; }
            set { b = value; }
        }

        public byte A
        {
            get { return a; }
            set { a = value; }
        }

        public Vector3 ToVector3()
        {
            return new Vector3(r / 255f, g / 255f, b / 255f);
        }

        public Vector4 ToVector4()
        {
            return new Vector4(r / 255f, g / 255f, b / 255f, a / 255f);
        }

        public static bool operator ==(Color x, Color y)
        {
            return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
        }

        public static bool operator !=(Color x, Color y)
        {
            return !(x == y);
        }

        public override bool Equals(object obj)
        {
            return obj is Color && this == (Color)obj;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(r, g, b, a);
        }

        private static byte ToByte(float value)
        {
            return (byte)MathF.Round(Math.Clamp(value, 0f, 1f) * 255f);
        }

        public static Color White { get { return new Color(0xFFFFFF); } }
        public static Color Black { get { return new Color(0x000000); } }
        public static Color Red { get { return new Color(0xFF0000); } }
        public static Color Green { get { return new Color(0x008000); } }
        public static Color Blue { get { return new Color(0x0000FF); } }
        public static Color Yellow { get { return new Color(0xFFFF00); } }
        public static Color Magenta { get { return new Color(0xFF00FF); } }
        public static Color Gray { get { return new Color(0x808080); } }
        public static Color Orange { get { return new Color(0xFFA500); } }
        public static Color OrangeRed { get { return new Color(0xFF4500); } }
        public static Color SkyBlue { get { return new Color(0x87CEEB); } }
        public static Color LimeGreen { get { return new Color(0x32CD32); } }
        public static Color MediumOrchid { get { return new Color(0xBA55D3); } }
        public static Color BlueViolet { get { return new Color(0x8A2BE2); } }
        public static Color Gainsboro { get { return new Color(0xDCDCDC); } }
        public static Color PaleTurquoise { get { return new Color(0xAFEEEE); } }
        public static Color PeachPuff { get { return new Color(0xFFDAB9); } }
        public static Color PapayaWhip { get { return new Color(0xFFEFD5); } }
    }
}
