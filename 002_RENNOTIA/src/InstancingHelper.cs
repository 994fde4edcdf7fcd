using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RENNOTIA
{
    /// <summary>
    /// Helpers for drawing many copies of one mesh, either by uploading per-instance matrices as a
    /// shader constant array or by streaming them as extra vertex elements.
    /// </summary>
    internal static class InstancingHelper
    {
        /// <summary>
        /// Has to match the size of the matrix array declared in the shader.
        /// </summary>
        public const int MaxShaderMatrices = 50;

        public const int SizeOfVector4 = 16;
        public const int SizeOfMatrix = 64; // 64 = 4 floats per row * 4 rows * (size of a float=4)
        /// <summary>
        /// One 64-byte matrix plus one 16-byte Vector4 color per instance.
        /// </summary>
        public const int SizeOfMatrixColor = 80;

        public static VertexDeclaration
            InitializeHardwareInstancing(
            GraphicsDevice device,
            VertexDeclaration vertexDeclaration)
        {
            // Create a vertex element array for our instance matrices.
            VertexElement[] instanceStreamElements = new VertexElement[4];

            // The matrices will be supplied as four Vector4 quantities.
            short offset = 0;
            // Usage index starts at 1 so the instance rows do not collide with the mesh's own
            // TEXCOORD0.
            byte texCoord = 1;
            // Instance data is read from vertex stream 1; stream 0 keeps the mesh vertices.
            short stream = 1;

            for (int i = 0; i < instanceStreamElements.Length; i++)
            {
                // This element contains one row of the matrix.
                instanceStreamElements[i] = new VertexElement(
                    stream, offset, VertexElementFormat.Vector4,
                    VertexElementMethod.Default,
                    VertexElementUsage.TextureCoordinate, texCoord);

                // Each row takes 16 bytes, so the four rows sit at offsets 0, 16, 32 and 48.
                offset += SizeOfVector4;
                texCoord++;
            }

            // Add our new elements onto the end of the vertex declaration.
            return ExtendVertexDeclaration(device, vertexDeclaration,
                                           instanceStreamElements);
        }

        /// <summary>
        /// Same layout as InitializeHardwareInstancing plus a fifth Vector4 for color at offset 64,
        /// read as TEXCOORD5.
        /// </summary>
        public static VertexDeclaration
            InitializeHardwareInstancingColor(
            GraphicsDevice device,
            VertexDeclaration vertexDeclaration)
        {
            // Create a vertex element array for our instance matrices and colors.
            VertexElement[] instanceStreamElements = new VertexElement[5];

            // The matrix and color will be supplied as five Vector4 quantities.
            short offset = 0;
            byte texCoord = 1;
            short stream = 1;

            for (int i = 0; i < instanceStreamElements.Length; i++)
            {
                // This element contains one row of the matrix or the color.
                instanceStreamElements[i] = new VertexElement(
                    stream, offset, VertexElementFormat.Vector4,
                    VertexElementMethod.Default,
                    VertexElementUsage.TextureCoordinate, texCoord);

                offset += SizeOfVector4;
                texCoord++;
            }

            // Add our new elements onto the end of the vertex declaration.
            return ExtendVertexDeclaration(device, vertexDeclaration,
                                           instanceStreamElements);
        }

        /// <summary>
        /// Draws every instance in batches of up to 50; the bound index buffer must already repeat
        /// the mesh indices 50 times with shifted vertex offsets, so one indexed draw covers a
        /// whole batch.
        /// </summary>
        public static void
            DrawShaderInstancing(
            Matrix[] instanceTransforms,
            Matrix[] tempMatrices,
            GraphicsDevice device,
            Effect effect,
            int vertexCount,
            int primitiveCount)
        {
            // We can only send a limted number of instances to the GPU
            // at a time, because we have to upload their matrices as a
            // shader constant. Our HLSL code defines this constant as
            // an array of 50 matrices, so we ust split the instances into
            // batches of no more than 50, then draw each batch in turn.
            for (int i = 0; i < instanceTransforms.Length; i += MaxShaderMatrices)
            {
                // How many instances are there in this batch?
                int batchSize = instanceTransforms.Length - i;

                // Never send more than 50 instances in a single batch.
                if (batchSize > MaxShaderMatrices)
                {
                    // Example: 120 instances give batches of 50, 50 and 20.
                    batchSize = MaxShaderMatrices;
                }

                // Upload this batch of matrices to the effect parameters.
                System.Array.Copy(instanceTransforms, i, tempMatrices, 0,
                                  batchSize);

                // The whole 50-entry array is uploaded each time, so in a short last batch the
                // entries past batchSize still hold matrices from the previous batch; only the
                // index range drawn keeps them off screen.
                effect.Parameters["InstanceTransforms"].SetValue(tempMatrices);

                // Needed because the parameter changes inside an active pass; without it the draw
                // would use the previous batch's matrices.
                effect.CommitChanges();

                // Draw as many copies of our mesh as we can fit in this batch.
                device.DrawIndexedPrimitives(
                    PrimitiveType.TriangleList,
                    0, 0, batchSize * vertexCount,
                    0, batchSize * (primitiveCount * 2));
            }
        }

        /// <summary>
        /// Returns a new declaration with the extra elements appended, and disposes the one passed
        /// in, so the caller must stop using it.
        /// </summary>
        public static VertexDeclaration
            ExtendVertexDeclaration(
            GraphicsDevice device,
            VertexDeclaration vertexDeclaration,
            VertexElement[] extraElements)
        {
            // Elements are read out before Dispose, which would make the declaration unusable.
            VertexElement[] elements = vertexDeclaration.GetVertexElements();

            // Dispose the old vertex declaration.
            vertexDeclaration.Dispose();

            int oldSize = elements.Length;
            int newSize = oldSize + extraElements.Length;

            VertexElement[] newElements = new VertexElement[newSize];

            elements.CopyTo(newElements, 0);
            extraElements.CopyTo(newElements, oldSize);

            return new VertexDeclaration(device, newElements);
        }
    }
}
