/*
 * Carries one mesh's vertex and index buffers, together with the drawing state that the model's
 * draw loop reads each frame: name, colour, opacity, rotation and transform. Vertex and index
 * counts are copied from the buffers at construction, while the caller supplies the primitive
 * count. The mesh owns both buffers and releases them on Dispose.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Obvofen.Pipeline.Lib;
using TalreNo;

namespace Obvofen.Core
{
    public class DiagramModelMesh : IDisposable
    {
        public VertexBuffer Vertices { get; private set; }
        public int VertexCount { get; private set; }
        public IndexBuffer Indices { get; private set; }
        public int PrimitiveCount { get; private set; }
        public int IndexCount { get; private set; }
        public string Name { get; set; }
        public Color Diffuse { get; set; }
        public float Opacity { get; set; }
        public Vector3 Center;
        public float RotationY { get; set; }
        public Matrix Transform { get; set; }
        public ObvofenMapCollisionMap Colliders { get; set; }

        internal DiagramModelMesh(string name, VertexBuffer vbo, IndexBuffer ibo, Vector3 center, int primitives, Color diffuse)
        {
            this.Vertices = vbo;
            this.VertexCount = vbo.VertexCount;
            this.Indices = ibo;
            this.IndexCount = ibo.IndexCount;
            this.Name = name;
            this.Diffuse = diffuse;
            this.PrimitiveCount = primitives;
            // New meshes start fully visible, unrotated and with an identity transform, so they
            // draw exactly at the model's placement until these values are changed.
            this.Opacity = 1;
            this.Center = center;
            this.RotationY = 0;
            this.Transform = Matrix.Identity;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each buffer is set to null after disposal, so a second Dispose finds nothing
                // left to release.
                if (Vertices != null)
                {
                    Vertices.Dispose();
                    Vertices = null;
                }
                if (Indices != null)
                {
                    Indices.Dispose();
                    Indices = null;
                }
            }
        }
    }
}
