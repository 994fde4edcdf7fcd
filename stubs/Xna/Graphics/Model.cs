// Stand-in for the XNA Framework 3.1: models (bones, meshes with real vertex and index buffers, parts with effects).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// A model: a tree of bones and the meshes hung on them.
    /// </summary>
    public class Model
    {
        internal Model(IList<ModelBone> bones, IList<ModelMesh> meshes)
        {
            Bones = new ModelBoneCollection(bones);
            Meshes = new ModelMeshCollection(meshes);
            Root = bones[0];
        }

        /// <summary>The bones, parents before children.</summary>
        public ModelBoneCollection Bones { get; private set; }

        /// <summary>The meshes.</summary>
        public ModelMeshCollection Meshes { get; private set; }

        /// <summary>The root bone.</summary>
        public ModelBone Root { get; private set; }

        /// <summary>Fills transforms[i] with bone i's transform times those of its parents.</summary>
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            for (int i = 0; i < Bones.Count; i++)
            {
                ModelBone bone = Bones[i];
                destinationBoneTransforms[i] = bone.Parent == null
                    ? bone.Transform
                    : bone.Transform * destinationBoneTransforms[bone.Parent.Index];
            }
        }
    }

    /// <summary>
    /// A bone: a transform relative to its parent.
    /// </summary>
    public class ModelBone
    {
        internal ModelBone(int index, string name, Matrix transform, ModelBone parent, IList<ModelBone> children)
        {
            Index = index;
            Name = name;
            Transform = transform;
            Parent = parent;
            Children = new ModelBoneCollection(children);
        }

        /// <summary>Position in the model's bones.</summary>
        public int Index { get; private set; }

        /// <summary>Name.</summary>
        public string Name { get; private set; }

        /// <summary>Transform relative to the parent.</summary>
        public Matrix Transform { get; private set; }

        internal ModelBone Parent { get; private set; }

        /// <summary>Child bones.</summary>
        public ModelBoneCollection Children { get; private set; }
    }

    /// <summary>
    /// A mesh: vertices and indices, drawn by its parts.
    /// </summary>
    public class ModelMesh
    {
        internal ModelMesh(ModelBone parentBone, BoundingSphere boundingSphere, VertexBuffer vertexBuffer, IndexBuffer indexBuffer, IList<ModelMeshPart> meshParts)
        {
            ParentBone = parentBone;
            BoundingSphere = boundingSphere;
            VertexBuffer = vertexBuffer;
            IndexBuffer = indexBuffer;
            MeshParts = new ModelMeshPartCollection(meshParts);
            List<Effect> effects = new List<Effect>();
            foreach (ModelMeshPart part in meshParts)
                effects.Add(part.Effect);
            Effects = new ModelEffectCollection(effects);
        }

        /// <summary>The bone the mesh hangs on.</summary>
        public ModelBone ParentBone { get; private set; }

        /// <summary>A sphere around the mesh's vertices.</summary>
        public BoundingSphere BoundingSphere { get; private set; }

        /// <summary>The vertices.</summary>
        public VertexBuffer VertexBuffer { get; private set; }

        /// <summary>The 16-bit indices.</summary>
        public IndexBuffer IndexBuffer { get; private set; }

        /// <summary>The parts.</summary>
        public ModelMeshPartCollection MeshParts { get; private set; }

        /// <summary>The parts' effects.</summary>
        public ModelEffectCollection Effects { get; private set; }

        /// <summary>Draws the mesh with its parts' effects (accepted, nothing drawn).</summary>
        public void Draw()
        {
        }
    }

    /// <summary>
    /// A part of a mesh: a range of its triangles drawn with one effect.
    /// </summary>
    public class ModelMeshPart
    {
        internal ModelMeshPart(Effect effect, VertexDeclaration vertexDeclaration, int vertexStride, int numVertices, int primitiveCount)
        {
            Effect = effect;
            VertexDeclaration = vertexDeclaration;
            VertexStride = vertexStride;
            NumVertices = numVertices;
            PrimitiveCount = primitiveCount;
        }

        /// <summary>The effect drawn with.</summary>
        public Effect Effect { get; private set; }

        /// <summary>The vertex layout.</summary>
        public VertexDeclaration VertexDeclaration { get; private set; }

        /// <summary>Bytes per vertex.</summary>
        public int VertexStride { get; private set; }

        /// <summary>Vertices used.</summary>
        public int NumVertices { get; private set; }

        /// <summary>Triangles drawn.</summary>
        public int PrimitiveCount { get; private set; }
    }

    /// <summary>A model's bones.</summary>
    public class ModelBoneCollection : ReadOnlyCollection<ModelBone>
    {
        internal ModelBoneCollection(IList<ModelBone> bones)
            : base(bones)
        {
        }
    }

    /// <summary>A model's meshes.</summary>
    public class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
    {
        internal ModelMeshCollection(IList<ModelMesh> meshes)
            : base(meshes)
        {
        }
    }

    /// <summary>A mesh's parts.</summary>
    public class ModelMeshPartCollection : ReadOnlyCollection<ModelMeshPart>
    {
        internal ModelMeshPartCollection(IList<ModelMeshPart> parts)
            : base(parts)
        {
        }
    }

    /// <summary>A mesh's effects.</summary>
    public class ModelEffectCollection : ReadOnlyCollection<Effect>
    {
        internal ModelEffectCollection(IList<Effect> effects)
            : base(effects)
        {
        }
    }
}
