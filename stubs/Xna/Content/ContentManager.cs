// Stand-in for the XNA Framework 3.1: content loading; gives a blank placeholder per asset name, cached.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    /// <summary>
    /// Loads content: a blank placeholder of the asked type, one per asset name (`\`, `/`, `//` and case alike).
    /// Safe to call from several threads.
    /// </summary>
    public class ContentManager
    {
        readonly Game game;
        readonly Dictionary<string, object> assets = new Dictionary<string, object>();

        internal ContentManager(Game game)
        {
            this.game = game;
        }

        /// <summary>The folder content is under.</summary>
        public string RootDirectory { get; set; }

        /// <summary>The asset of that name: the same object every time it is loaded.</summary>
        public T Load<T>(string assetName)
        {
            string name = Regex.Replace(assetName.Replace('\\', '/'), "/+", "/").Trim('/').ToLowerInvariant();
            lock (assets)
            {
                object asset;
                if (!assets.TryGetValue(name, out asset))
                {
                    asset = Create(typeof(T), name);
                    assets[name] = asset;
                }
                if (!(asset is T))
                    throw new ContentLoadException("Asset " + assetName + " is not a " + typeof(T).Name + ".");
                return (T)asset;
            }
        }

        /// <summary>A blank asset of the type.</summary>
        object Create(Type type, string name)
        {
            GraphicsDevice device = game.GraphicsDevice;
            if (type == typeof(Texture2D))
                return new Texture2D(64, 64);
            if (type == typeof(TextureCube))
                return new TextureCube();
            if (type == typeof(SpriteFont))
                return new SpriteFont(name);
            if (type == typeof(SoundEffect))
                return new SoundEffect();
            if (type == typeof(Effect))
                return new Effect(device);
            if (type == typeof(BasicEffect))
                return new BasicEffect(device, null);
            if (type == typeof(Model))
                return CreateCube(device);
            throw new ContentLoadException("Asset " + name + " can't be loaded as a " + type.Name + ".");
        }

        /// <summary>
        /// A unit cube centred on the origin: one identity bone, one mesh of 24 vertices (4 per face)
        /// and 36 indices, with a sphere around it, drawn by one part with a BasicEffect.
        /// </summary>
        static Model CreateCube(GraphicsDevice device)
        {
            Vector3[] normals =
            {
                new Vector3(1, 0, 0), new Vector3(-1, 0, 0), new Vector3(0, 1, 0),
                new Vector3(0, -1, 0), new Vector3(0, 0, 1), new Vector3(0, 0, -1),
            };
            int[] quad = { 0, 1, 2, 0, 2, 3 };
            VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[24];
            ushort[] indices = new ushort[36];
            float radius = 0;
            for (int face = 0; face < 6; face++)
            {
                // u and v span the face (u x v = normal); the corners go round clockwise seen from outside
                Vector3 normal = normals[face];
                Vector3 u = new Vector3(normal.Y, normal.Z, normal.X);
                Vector3 v = Vector3.Cross(normal, u);
                Vector3[] corners = { normal - u + v, normal + u + v, normal + u - v, normal - u - v };
                for (int i = 0; i < 4; i++)
                {
                    Vector3 position = corners[i] * 0.5f;
                    Vector2 texture = new Vector2(i == 1 || i == 2 ? 1 : 0, i >= 2 ? 1 : 0);
                    vertices[face * 4 + i] = new VertexPositionNormalTexture(position, normal, texture);
                    radius = Math.Max(radius, position.Length());
                }
                for (int k = 0; k < 6; k++)
                    indices[face * 6 + k] = (ushort)(face * 4 + quad[k]);
            }

            VertexBuffer vertexBuffer = new VertexBuffer(device, vertices.Length * VertexPositionNormalTexture.SizeInBytes, BufferUsage.None);
            vertexBuffer.SetData(vertices);
            IndexBuffer indexBuffer = new IndexBuffer(device, typeof(ushort), indices.Length, BufferUsage.None);
            indexBuffer.SetData(indices);

            ModelBone root = new ModelBone(0, "Root", Matrix.Identity, null, new ModelBone[0]);
            VertexDeclaration declaration = new VertexDeclaration(device, VertexPositionNormalTexture.VertexElements);
            ModelMeshPart part = new ModelMeshPart(new BasicEffect(device, null), declaration,
                VertexPositionNormalTexture.SizeInBytes, vertices.Length, indices.Length / 3);
            ModelMesh mesh = new ModelMesh(root, new BoundingSphere(Vector3.Zero, radius), vertexBuffer, indexBuffer, new[] { part });
            return new Model(new[] { root }, new[] { mesh });
        }
    }
}
