/*
 * Prepares one part of a model so that many copies can be drawn with few draw calls, with per-copy
 * transforms handed to the effect in batches. Initialize must run first: it captures the part's
 * buffers and counts, picks how many copies fit in one batch, and rebuilds the index buffer with
 * one copy of the part's indices per batch slot. Draw then binds the buffers, picks the effect
 * technique named after the given InstancingTechnique, and issues one DrawIndexedPrimitives per
 * batch inside each effect pass. InitializeHardwareInstancing and ExtendVertexDeclaration build a
 * vertex declaration with four extra per-instance elements on stream 1.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace RENNOTIA
{
    class InstanceModelPart
    {
        /// <summary>
        /// Upper bound on copies per batch; tempMatrices is sized to it, so it also bounds how many
        /// transforms go to the effect at once.
        /// </summary>
        const int MaxShaderMatrices = 50;
        /// <summary>
        /// Byte sizes used as element offsets; four Vector4 elements of 16 bytes fill one 64-byte
        /// matrix.
        /// </summary>
        const int SizeOfVector4 = 16;
        const int SizeOfMatrix = 64;

        GraphicsDevice device;

        /// <summary>
        /// Copies drawn per batch, set once in Initialize to the smaller of the 16-bit index limit
        /// and MaxShaderMatrices.
        /// </summary>
        int maxInstances;

        #region XNA mesh data fields

        Effect effect;

        VertexBuffer vertexBuffer;
        IndexBuffer indexBuffer;

        int indexCount;
        int indexBufferCount;
        int primitiveCount;
        int vertexCount;

        int vertexStride;

        Matrix modelTransform;

        #endregion

        #region Instancing fields

        VertexDeclaration vertexDeclaration;
        DynamicVertexBuffer instanceDataStream;
        VertexElement[] originalVertexDeclaration;

        #endregion

        /// <summary>
        /// modelTransforms must be indexed by bone index, since the entry for the mesh's parent
        /// bone is taken as this part's model transform.
        /// </summary>
        internal void Initialize(GraphicsDevice device, ModelMesh mesh, ModelMeshPart part, Effect effect, Matrix[] modelTransforms)
        {
            this.device = device;

            vertexBuffer = mesh.VertexBuffer;
            indexBuffer = mesh.IndexBuffer;
            primitiveCount = part.PrimitiveCount;
            // Three indices per triangle of this part, so each copy matches what a draw of
            // primitiveCount triangles reads.
            indexCount = primitiveCount * 3;
            vertexDeclaration = part.VertexDeclaration;
            vertexCount = part.NumVertices;
            vertexStride = part.VertexStride;
            this.effect = effect;

            // The absolute transform of the mesh's parent bone; it is sent to the effect as
            // xModelTransform on every draw.
            modelTransform = modelTransforms[mesh.ParentBone.Index];

            // Replicated indices are 16-bit, so the highest offset, maxInstances times
            // vertexCount, must stay within 65535. For vertexCount 1000 this gives 65, capped to
            // 50; for 2000 it gives 32.
            int maximumStateBasedInstances = 65535 / vertexCount;
            maxInstances = Math.Min(maximumStateBasedInstances, MaxShaderMatrices);
            // Must come after maxInstances and indexCount are set, since both size the replicated
            // buffer.
            ReplicateIndexData();
        }

        #region Generating Uninstanced Data

        /// <summary>
        /// Replaces the index buffer with maxInstances back-to-back copies of the part's indices,
        /// each shifted by its slot times vertexCount. With indices 0,1,2 and vertexCount 4, the
        /// data becomes 0,1,2, 4,5,6, 8,9,10 and so on.
        /// </summary>
        private void ReplicateIndexData()
        {
            ushort[] originalIndexData = new ushort[indexCount];
            indexBuffer.GetData<ushort>(originalIndexData);
            // The mesh's own index buffer is disposed once its data is read, and the field is
            // pointed at the new buffer below.
            indexBuffer.Dispose();

            ushort[] replicatedIndexData =
                new ushort[indexCount * maxInstances];

            int index = 0;
            for (int i = 0; i < maxInstances; i++)
            {
                int offset = i * vertexCount;

                for (int j = 0; j < indexCount; j++)
                {
                    replicatedIndexData[index] =
                        (ushort)(originalIndexData[j] + offset);
                    index++;
                }
            }

            // Size is in bytes: two bytes for each 16-bit index.
            indexBuffer = new IndexBuffer(device, sizeof(short) *
                replicatedIndexData.Length, BufferUsage.None,
                IndexElementSize.SixteenBits);

            indexBuffer.SetData<ushort>(replicatedIndexData);
        }

        #endregion

        #region Hardware Instancing

        /// <summary>
        /// Builds four Vector4 elements on stream 1 at offsets 0, 16, 32 and 48 with
        /// TextureCoordinate usage indices 1 to 4, together the 64 bytes of one matrix, and appends
        /// them to the vertex declaration.
        /// </summary>
        public void InitializeHardwareInstancing()
        {
            VertexElement[] instanceStreamElements =
                new VertexElement[4];

            short offset = 0;
            byte usageIndex = 1;
            short stream = 1;

            for (int i = 0; i < instanceStreamElements.Length; i++)
            {
                instanceStreamElements[i] = new VertexElement(stream,
                    offset, VertexElementFormat.Vector4,
                    VertexElementMethod.Default,
                    VertexElementUsage.TextureCoordinate, usageIndex);

                offset += SizeOfVector4;
                usageIndex++;
            }

            ExtendVertexDeclaration(instanceStreamElements);
        }

        private void ExtendVertexDeclaration(
            VertexElement[] extraElements)
        {
            vertexDeclaration.Dispose();

            int extendedStreamLength = originalVertexDeclaration.Length
                + extraElements.Length;

            VertexElement[] extendedStreamElements =
                new VertexElement[extendedStreamLength];

            // The existing elements come first so their stream-0 offsets stay unchanged, and the
            // per-instance elements follow them.
            originalVertexDeclaration.CopyTo(extendedStreamElements, 0);
            extraElements.CopyTo(extendedStreamElements,
                originalVertexDeclaration.Length);

            vertexDeclaration = new VertexDeclaration(device,
                extendedStreamElements);
        }

        /// <summary>
        /// Starts true so the first SetRenderStates call always assigns a technique.
        /// </summary>
        private bool techniqueChanged = true;

        private void SetRenderStates(
            InstancingTechnique instancingTechnique,
            Matrix view, Matrix projection)
        {
            // Binds the declaration, the part's vertex buffer on stream 0 and the replicated index
            // buffer, so every later draw reads them.
            device.VertexDeclaration = vertexDeclaration;
            device.Vertices[0].SetSource(vertexBuffer, 0, vertexStride);
            device.Indices = indexBuffer;

            // The technique is looked up by the enum's name on the first call and again whenever
            // another technique is passed.
            if (techniqueChanged || effect.CurrentTechnique != effect.Techniques[instancingTechnique.ToString()])
            {
                string technique = instancingTechnique.ToString();
                effect.CurrentTechnique = effect.Techniques[technique];
                techniqueChanged = false;
            }

            effect.Parameters["xView"].SetValue(view);
            effect.Parameters["xProjection"].SetValue(projection);
            effect.Parameters["xModelTransform"].SetValue(modelTransform);
            // Sent with the camera matrices so the shader has the per-copy vertex count that the
            // index offsets were built from.
            effect.Parameters["xVertexCount"].SetValue(vertexCount);
        }

        /// <summary>
        /// Reused batch buffer; slots past the current batch keep older matrices, but only
        /// batchSize copies are drawn.
        /// </summary>
        Matrix[] tempMatrices = new Matrix[MaxShaderMatrices];

        private void DrawShaderInstancing(
            Matrix[] instanceTransforms)
        {
            // Walks the transforms in steps of maxInstances. With 120 transforms and maxInstances
            // 50 the batches are 50, 50 and 20; with none, nothing is drawn.
            for (int i = 0; i < instanceTransforms.Length;
                i += maxInstances)
            {
                int batchSize = instanceTransforms.Length - i;

                if (batchSize > maxInstances)
                    batchSize = maxInstances;

                Array.Copy(instanceTransforms, i, tempMatrices, 0,
                    batchSize);

                effect.Parameters["InstanceTransforms"].SetValue(
                    tempMatrices);

                // Pushes the parameter change made inside an active pass to the device before
                // drawing.
                effect.CommitChanges();

                // One draw per batch, covering batchSize copies of the replicated indices:
                // batchSize times vertexCount vertices and batchSize times primitiveCount
                // triangles.
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                    0, 0, batchSize * vertexCount, 0,
                    batchSize * primitiveCount);
            }
        }

        /// <summary>
        /// Sets states before effect.Begin so the chosen technique is the one whose passes are run;
        /// every batch is drawn once per pass.
        /// </summary>
        public void Draw(InstancingTechnique instancingTechnique,
            Matrix[] instanceTransforms, Matrix view, Matrix projection)
        {
            SetRenderStates(instancingTechnique, view, projection);

            effect.Begin();
            for (int pass = 0; pass < effect.CurrentTechnique.Passes.Count;
                pass++)
            {
                EffectPass effectPass = effect.CurrentTechnique.Passes[pass];
                effectPass.Begin();

                DrawShaderInstancing( instanceTransforms);

                effectPass.End();
            }

            effect.End();
        }

        #endregion

        #region No Instancing or State Batching

        /// <summary>
        /// Draws each transform with its own effect Begin/End and one draw call of the part's own
        /// vertex and triangle counts, using only the first copy of the replicated indices.
        /// </summary>
        private void DrawNoInstancingOrStateBatching(
            Matrix[] instanceTransforms, Matrix view, Matrix projection)
        {
            EffectParameter singleTransformParameter =
                effect.Parameters["NoInstancingTransform"];

            for (int i = 0; i < instanceTransforms.Length; i++)
            {
                singleTransformParameter.SetValue(instanceTransforms[i]);

                // Re-binds buffers and camera parameters for each transform and selects the
                // NoInstancing technique.
                SetRenderStates(InstancingTechnique.NoInstancing,
                    view, projection);

                effect.Begin();
                foreach (EffectPass pass in
                    effect.CurrentTechnique.Passes)
                {
                    pass.Begin();

                    this.device.DrawIndexedPrimitives(
                        PrimitiveType.TriangleList,
                        0, 0, vertexCount, 0, primitiveCount);

                    pass.End();
                }
                effect.End();
            }
        }

        #endregion

    }
}
