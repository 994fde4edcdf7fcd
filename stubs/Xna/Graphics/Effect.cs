// Stand-in for the XNA Framework 3.1: shader effects whose parameters and techniques appear on first lookup and keep what is set.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// A shader effect (no shader runs): any parameter or technique named exists, and parameters keep their values.
    /// </summary>
    public class Effect
    {
        /// <summary>Makes an effect for the device.</summary>
        internal Effect(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
            Parameters = new EffectParameterCollection();
            Techniques = new EffectTechniqueCollection();
            CurrentTechnique = Techniques["Default"];
        }

        /// <summary>The device the effect belongs to.</summary>
        public GraphicsDevice GraphicsDevice { get; private set; }

        /// <summary>The parameters, by name.</summary>
        public EffectParameterCollection Parameters { get; private set; }

        /// <summary>The techniques, by name.</summary>
        public EffectTechniqueCollection Techniques { get; private set; }

        /// <summary>The technique drawn with.</summary>
        public EffectTechnique CurrentTechnique { get; set; }

        /// <summary>A copy of the effect with the same parameter values.</summary>
        public Effect Clone(GraphicsDevice device)
        {
            Effect clone = new Effect(device);
            Parameters.CopyTo(clone.Parameters);
            return clone;
        }

        /// <summary>Starts drawing with the effect.</summary>
        public void Begin()
        {
        }

        /// <summary>Ends drawing with the effect.</summary>
        public void End()
        {
        }

        /// <summary>Sends parameters changed inside a pass.</summary>
        public void CommitChanges()
        {
        }
    }

    /// <summary>
    /// An effect's parameters; looking up a name that isn't there makes it.
    /// </summary>
    public class EffectParameterCollection
    {
        readonly Dictionary<string, EffectParameter> parameters = new Dictionary<string, EffectParameter>();

        internal EffectParameterCollection()
        {
        }

        /// <summary>The parameter of that name, made on first lookup.</summary>
        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter parameter;
                if (!parameters.TryGetValue(name, out parameter))
                {
                    parameter = new EffectParameter();
                    parameters[name] = parameter;
                }
                return parameter;
            }
        }

        internal void CopyTo(EffectParameterCollection target)
        {
            foreach (KeyValuePair<string, EffectParameter> pair in parameters)
                target[pair.Key].Value = pair.Value.Value;
        }
    }

    /// <summary>
    /// An effect parameter: keeps the value set.
    /// </summary>
    public class EffectParameter
    {
        internal EffectParameter()
        {
        }

        /// <summary>The value last set (arrays are copied).</summary>
        internal object Value { get; set; }

        /// <summary>Sets a flag.</summary>
        public void SetValue(bool value)
        {
            Value = value;
        }

        /// <summary>Sets an integer.</summary>
        public void SetValue(int value)
        {
            Value = value;
        }

        /// <summary>Sets a number.</summary>
        public void SetValue(float value)
        {
            Value = value;
        }

        /// <summary>Sets numbers.</summary>
        public void SetValue(float[] value)
        {
            Value = value.Clone();
        }

        /// <summary>Sets vectors.</summary>
        public void SetValue(Vector2[] value)
        {
            Value = value.Clone();
        }

        /// <summary>Sets a vector.</summary>
        public void SetValue(Vector4 value)
        {
            Value = value;
        }

        /// <summary>Sets a matrix.</summary>
        public void SetValue(Matrix value)
        {
            Value = value;
        }

        /// <summary>Sets matrices.</summary>
        public void SetValue(Matrix[] value)
        {
            Value = value.Clone();
        }

        /// <summary>Sets a texture.</summary>
        public void SetValue(Texture value)
        {
            Value = value;
        }
    }

    /// <summary>
    /// An effect's techniques; looking up a name that isn't there makes it.
    /// </summary>
    public class EffectTechniqueCollection
    {
        readonly Dictionary<string, EffectTechnique> techniques = new Dictionary<string, EffectTechnique>();

        internal EffectTechniqueCollection()
        {
        }

        /// <summary>The technique of that name, made on first lookup.</summary>
        public EffectTechnique this[string name]
        {
            get
            {
                EffectTechnique technique;
                if (!techniques.TryGetValue(name, out technique))
                {
                    technique = new EffectTechnique();
                    techniques[name] = technique;
                }
                return technique;
            }
        }
    }

    /// <summary>
    /// A technique: one pass.
    /// </summary>
    public class EffectTechnique
    {
        internal EffectTechnique()
        {
            Passes = new EffectPassCollection(new List<EffectPass> { new EffectPass() });
        }

        /// <summary>The passes.</summary>
        public EffectPassCollection Passes { get; private set; }
    }

    /// <summary>
    /// A technique's passes.
    /// </summary>
    public class EffectPassCollection : ReadOnlyCollection<EffectPass>
    {
        internal EffectPassCollection(IList<EffectPass> passes)
            : base(passes)
        {
        }
    }

    /// <summary>
    /// A pass of a technique.
    /// </summary>
    public class EffectPass
    {
        internal EffectPass()
        {
        }

        /// <summary>Starts the pass.</summary>
        public void Begin()
        {
        }

        /// <summary>Ends the pass.</summary>
        public void End()
        {
        }
    }

    /// <summary>
    /// A pool of shared effect parameters (none are shared here).
    /// </summary>
    public class EffectPool
    {
    }

    /// <summary>
    /// The built-in effect: world, view, projection, texture and color are kept.
    /// </summary>
    public class BasicEffect : Effect
    {
        /// <summary>Makes a basic effect for the device.</summary>
        public BasicEffect(GraphicsDevice device, EffectPool effectPool)
            : base(device)
        {
            World = Matrix.Identity;
            View = Matrix.Identity;
            Projection = Matrix.Identity;
            DiffuseColor = Vector3.One;
            Alpha = 1;
        }

        /// <summary>World matrix.</summary>
        public Matrix World { get; set; }

        /// <summary>View matrix.</summary>
        public Matrix View { get; set; }

        /// <summary>Projection matrix.</summary>
        public Matrix Projection { get; set; }

        /// <summary>Texture.</summary>
        public Texture2D Texture { get; set; }

        /// <summary>Whether the texture is used.</summary>
        public bool TextureEnabled { get; set; }

        /// <summary>Diffuse color.</summary>
        public Vector3 DiffuseColor { get; set; }

        /// <summary>Opacity.</summary>
        public float Alpha { get; set; }

        /// <summary>Whether lights are used.</summary>
        public bool LightingEnabled { get; set; }
    }
}
