// Stand-in for the XNA Framework 3.1: 4x4 matrix maths (real, through System.Numerics).
using System.Runtime.CompilerServices;
using Num = System.Numerics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// A mutable 4x4 matrix for row vectors (v · M), right-handed; the translation is M41..M43.
    /// </summary>
    public struct Matrix
    {
        /// <summary>
        /// Only these fields and members exist in this stub, while XNA's Matrix also has properties
        /// such as Translation, Forward and Up, an equality operator, and methods such as
        /// Transpose, CreateWorld and CreateBillboard.
        /// </summary>
        public float M11;
        public float M12;
        public float M13;
        public float M14;
        public float M21;
        public float M22;
        public float M23;
        public float M24;
        public float M31;
        public float M32;
        public float M33;
        public float M34;
        public float M41;
        public float M42;
        public float M43;
        public float M44;

        public static Matrix Identity
        {
            get { return From(Num.Matrix4x4.Identity); }
        }

        public static Matrix CreateTranslation(Vector3 position)
        {
            return From(Num.Matrix4x4.CreateTranslation(position.X, position.Y, position.Z));
        }

        public static Matrix CreateScale(float scale)
        {
            return From(Num.Matrix4x4.CreateScale(scale));
        }

        public static Matrix CreateScale(Vector3 scale)
        {
            return From(Num.Matrix4x4.CreateScale(scale.X, scale.Y, scale.Z));
        }

        public static Matrix CreateRotationX(float radians)
        {
            return From(Num.Matrix4x4.CreateRotationX(radians));
        }

        public static Matrix CreateRotationY(float radians)
        {
            return From(Num.Matrix4x4.CreateRotationY(radians));
        }

        public static Matrix CreateRotationZ(float radians)
        {
            return From(Num.Matrix4x4.CreateRotationZ(radians));
        }

        /// <summary>
        /// Rotation by roll about Z, then pitch about X, then yaw about Y.
        /// </summary>
        public static Matrix CreateFromYawPitchRoll(float yaw, float pitch, float roll)
        {
            return From(Num.Matrix4x4.CreateFromYawPitchRoll(yaw, pitch, roll));
        }

        public static Matrix CreateFromQuaternion(Quaternion rotation)
        {
            return From(Num.Matrix4x4.CreateFromQuaternion(rotation.ToNumerics()));
        }

        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUp)
        {
            return From(Num.Matrix4x4.CreateLookAt(ToNum(cameraPosition), ToNum(cameraTarget), ToNum(cameraUp)));
        }

        /// <summary>
        /// Right-handed perspective projection, depth mapped to 0..1.
        /// </summary>
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlane, float farPlane)
        {
            return From(Num.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlane, farPlane));
        }

        /// <summary>
        /// The inverse; a singular matrix gives all NaN.
        /// </summary>
        public static Matrix Invert(Matrix matrix)
        {
            Num.Matrix4x4 result;
            Num.Matrix4x4.Invert(matrix.ToNumerics(), out result);
            return From(result);
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            return From(a.ToNumerics() * b.ToNumerics());
        }

        private Num.Matrix4x4 ToNumerics()
        {
            return Unsafe.As<Matrix, Num.Matrix4x4>(ref this);
        }

        private static Matrix From(Num.Matrix4x4 m)
        {
            return Unsafe.As<Num.Matrix4x4, Matrix>(ref m);
        }

        private static Num.Vector3 ToNum(Vector3 v)
        {
            return new Num.Vector3(v.X, v.Y, v.Z);
        }
    }
}
