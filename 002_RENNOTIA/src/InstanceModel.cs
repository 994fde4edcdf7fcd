#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
#endregion

namespace RENNOTIA
{
    /// <summary>
    /// InstanceModel contains an array of InstanceModelParts which must
    /// be initialized with the Initialize function. Then DrawInstances
    /// is called to draw all instances in a scene.
    /// </summary>
    class InstanceModel
    {

        /// <summary>
        /// Kept alongside the parts so callers can still read bounds and bones from the loaded
        /// model.
        /// </summary>
        Model model;
        GraphicsDevice device;

        public Model Model
        {
            get
            {
                return model;
            }
        }

        /// <summary>
        /// A list of all parts to be rendered by the system.
        /// </summary>
        List<InstanceModelPart> parts = new List<InstanceModelPart>();

        public InstanceModel(Model model, GraphicsDevice device)
        {
            this.model = model;
            this.device = device;

            // Absolute bone transforms are computed once here and handed to every part, so a model
            // whose bones change later will not be reflected in instanced drawing.
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            // One InstanceModelPart is created per mesh part, so a draw call is issued per part
            // rather than per mesh.
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    InstanceModelPart insPart = new InstanceModelPart();
                    insPart.Initialize(device, mesh, part, part.Effect, transforms);
                    parts.Add(insPart);
                }
            }
        }

        /// <summary>
        /// The draw function should be called by the game window which wishes
        /// to draw the instances. It sets parameters and draws each model piece.
        /// </summary>
        /// <param name="instanceTransforms"></param>
        /// <param name="view"></param>
        /// <param name="projection"></param>
        public void DrawInstances(Matrix[] instanceTransforms, Matrix view,
                                  Matrix projection)
        {
            // The constructor always sets device, so this only fires when a null device was passed
            // in.
            if (device == null)
            {
                throw new InvalidOperationException(
                        "InstanceModel.Initialize must be called before DrawInstances.");
            }

            // No reason to call this technique with no instances to work with
            if (instanceTransforms.Length == 0)
                return;

            // The technique is fixed; every part is drawn with vertex-fetch instancing whatever
            // the hardware offers.
            InstancingTechnique whichTechnique = InstancingTechnique.VFetchInstancing;

            // Every part receives the full instance array, so all instances share one view and
            // projection per call.
            for (int i = 0; i < parts.Count; i++)
            {
                parts[i].Draw(whichTechnique, instanceTransforms, view, projection);
            }
        }
    }
}
