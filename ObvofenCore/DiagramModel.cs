/*
 * Holds a set of GPU-ready meshes built from pipeline content and draws them with one shader
 * shared by every model. The static Initialize must run before any Draw, because Draw uses the
 * static Device and Shader. The implicit conversion from DiagramModelContent calls Initialize
 * first, then creates vertex and index buffers for each mesh and wraps them here. Draw sets view
 * and projection once, then issues one indexed draw per visible mesh, drawing door meshes first
 * and slightly lowered, then the rest. The model owns its meshes and disposes them with itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Obvofen.Pipeline.Lib;

namespace Obvofen.Core
{
    public class DiagramModel : IDisposable
    {
        public readonly DiagramModelMesh[] Meshes;

        public static GraphicsDevice Device { get; private set; }
        public static DiagramEffect Shader { get; private set; }

        private const string STR_SHADER_LINE_PATH = "Shaders/Shader_Line";
        private const string STR_DOOR = "Door.";

        internal DiagramModel(params DiagramModelMesh[] meshes)
        {
            Meshes = meshes;
        }

        /// <summary>
        /// Only a call made while the device or shader is still null loads the effect; later calls
        /// keep the existing static device and shader, even if they pass different arguments.
        /// </summary>
        public static void Initialize(GraphicsDevice device, ContentManager content)
        {
            if (Device == null || Shader == null)
            {
                Device = device;
                Shader = new DiagramEffect(content.Load<Effect>(STR_SHADER_LINE_PATH));
            }
        }

        public void Draw(Matrix world, ref Camera camera)
        { Draw(ref world, ref camera); }

        /// <summary>
        /// Meshes with opacity zero or below are skipped. The diffuse colour is scaled by opacity,
        /// so a mesh at opacity 0.5 sends half of each colour channel, alpha included.
        /// </summary>
        public void Draw(ref Matrix world, ref Camera camera)
        {
            Device.RasterizerState = RasterizerState.CullNone;
            // Because the translation is multiplied after world, door meshes move 0.005 units down
            // along world Y after the model's own placement, so they sit just below the rest.
            Matrix offset = world * Matrix.CreateTranslation(0, -0.005f, 0);
            Shader.View = camera.ViewMatrix;
            Shader.Projection = camera.ProjectionMatrix;

            // draw doors first
            for (int i = 0; i < Meshes.Length; i++)
            {
                if (Meshes[i].Name.StartsWith(STR_DOOR))
                {
                    if (Meshes[i].Opacity <= 0) continue;
                    Device.SetVertexBuffer(Meshes[i].Vertices);
                    Device.Indices = Meshes[i].Indices;
                    Shader.DiffuseColor = Meshes[i].Diffuse * Meshes[i].Opacity;
                    // With row-vector order, the mesh is first rotated about its own origin by
                    // RotationY, then placed by its Transform, then by the lowered model world.
                    Shader.World = Matrix.CreateRotationY(Meshes[i].RotationY) * Meshes[i].Transform * offset;
                    // Apply also forces the far plane to 50 for every mesh drawn here.
                    Shader.Apply();
                    Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, Meshes[i].VertexCount, 0, Meshes[i].PrimitiveCount);
                }
            }

            // then the rest
            for (int i = 0; i < Meshes.Length; i++)
            {
                if (!Meshes[i].Name.StartsWith(STR_DOOR))
                {
                    if (Meshes[i].Opacity <= 0) continue;
                    Device.SetVertexBuffer(Meshes[i].Vertices);
                    Device.Indices = Meshes[i].Indices;
                    Shader.DiffuseColor = Meshes[i].Diffuse * Meshes[i].Opacity;
                    Shader.World = Matrix.CreateRotationY(Meshes[i].RotationY) * Meshes[i].Transform * world;
                    Shader.Apply();
                    Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, Meshes[i].VertexCount, 0, Meshes[i].PrimitiveCount);
                }
            }
        }

        public static implicit operator DiagramModel(DiagramModelContent content)
        {
            // Makes sure the shared shader exists before any mesh of a converted model can be
            // drawn.
            Initialize(Engine.Device, Engine.SharedContent);
            List<DiagramModelMesh> meshes = new List<DiagramModelMesh>();
            foreach (var mesh in content.Meshes)
            {
                VertexBuffer vbo = new VertexBuffer(Engine.Device, typeof(VertexPositionColor), mesh.VertexCount, BufferUsage.WriteOnly);
                vbo.SetData<VertexPositionColor>(mesh.Vertices);
                // Index buffers use 16-bit elements, so every index of a mesh must fit in that
                // size.
                IndexBuffer ibo = new IndexBuffer(Engine.Device, IndexElementSize.SixteenBits, mesh.IndexCount, BufferUsage.WriteOnly);
                ibo.SetData<short>(mesh.Indices);
                meshes.Add(new DiagramModelMesh(mesh.Name, vbo, ibo, mesh.Center, mesh.PrimitiveCount, mesh.Diffuse));
            }
            return new DiagramModel(meshes.ToArray());
        }

        public DiagramModelMesh this[string meshName]
        {
            get
            {
                // Returns the first mesh whose name matches exactly, or null when none does.
                return Meshes.FirstOrDefault(t => t.Name == meshName);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes each mesh's buffers; the shared static shader is left untouched.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                for (int i = 0; i < Meshes.Length; i++)
                {
                    Meshes[i].Dispose();
                }
            }
        }

    }
}
