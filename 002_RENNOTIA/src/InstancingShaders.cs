/*
 * Declares the instancing technique choices and MatrixColor, which pairs a transform matrix with a
 * four-component color so that one value carries both.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
namespace RENNOTIA
{
    public enum InstancingTechnique
    {

        VFetchInstancing,
        HardwareInstancing,
        ShaderInstancing,
        NoInstancing,
        NoInstancingOrStateBatching,
    }

    public struct MatrixColor
    {
        public Matrix matrix;
        public Vector4 color;
    }
}
