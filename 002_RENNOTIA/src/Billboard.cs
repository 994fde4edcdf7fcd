/*
 * Builds, on a given graphics device, a one-unit textured quad for billboards: a four-vertex
 * buffer, a six-index buffer of two triangles and a position-plus-texture vertex declaration, all
 * kept in the instance's fields.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RENNOTIA
{
    class Billboard
    {
        // Texture
        private Texture2D particleTexture;

        // Vertex data
        private VertexDeclaration vertexDeclaration;
        private IndexBuffer indexBuffer;
        private VertexBuffer vertexBuffer;
        private DynamicVertexBuffer instanceDataStream;
        int indexCount;
        int vertexCount;

        private void InitVertices(GraphicsDevice device)
        {
            // Create a unit quad.
            VertexPositionTexture[] vertices = new VertexPositionTexture[4];

            // Corners sit at ±0.5 in X and Y with Z at zero, so the quad is one unit square and
            // centred on the origin in the XY plane. Texture coordinate (0,0) maps to the top left
            // and (1,1) to the bottom right.
            Vector3 topLeft = new Vector3(-.5f, .5f, 0);
            Vector3 topRight = new Vector3(.5f, .5f, 0);
            Vector3 btmLeft = new Vector3(-.5f, -.5f, 0);
            Vector3 btmRight = new Vector3(.5f, -.5f, 0);

            // Top left coord
            vertices[0] = new VertexPositionTexture(
                topLeft,
                new Vector2(0, 0));

            // Top right
            vertices[1] = new VertexPositionTexture(
                topRight,
                new Vector2(1, 0));

            // Btm left
            vertices[2] = new VertexPositionTexture(
                btmLeft,
                new Vector2(0, 1));

            // Btm right
            vertices[3] = new VertexPositionTexture(
                btmRight,
                new Vector2(1, 1));

            vertexBuffer = new VertexBuffer(device,
                                            vertices.Length * VertexPositionTexture.SizeInBytes,
                                            BufferUsage.WriteOnly);

            vertexBuffer.SetData(vertices);

            // Triangles 0-1-2 and 2-1-3 share the diagonal from top right to bottom left, so
            // together they cover the whole quad.
            ushort[] data = {
                                0,1,2,
                                2,1,3,
                            };

            indexBuffer = new IndexBuffer(device, typeof(ushort), data.Length, BufferUsage.None);
            indexBuffer.SetData(data);

            // Each ushort index takes two bytes, so the 12-byte buffer gives an index count of 6.
            indexCount = indexBuffer.SizeInBytes / 2;
            vertexCount = 4;

            vertexDeclaration = new VertexDeclaration(
                device, VertexPositionTexture.VertexElements);
        }
    }

    
}
