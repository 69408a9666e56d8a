/*
 * Draws sprite entities as textured quads through one shader shared by all of them, and animates
 * them by moving texture coordinates over a grid of tiles. Each entity lazily builds its own
 * four-corner quad. The static DrawBatch sets the camera values once, then for each sprite sets
 * its world matrix, texture and tint, applies the SpriteEffect and draws two triangles.
 * SpriteEffect exposes the effect's named parameters as typed properties.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Obvofen.Core.Factories.Scenes;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Obvofen.Core.Factories.Entities
{
    public class SpriteEntity : Entity
    {
        #region Declarations
        private const string STR_SHADER_PATH = "Shaders/Shader_Sprite";
        /// <summary>
        /// Static shader used by all entities.
        /// </summary>
        private static SpriteEffect Shader;
        /// <summary>
        /// Contains the object's vertex data, duh.
        /// </summary>
        VertexPositionTexture[] Vertices;
        /// <summary>
        /// Called when the last animation frame is reached.
        /// </summary>
        public Action<SpriteEntity> AfterAnimation { get; set; }
        /// <summary>
        /// Texture to be drawn for this entity.
        /// </summary>
        public Texture2D Texture { get; private set; }
        public Color Tint { get; set; }

        /// <summary>
        /// Index of the next tile, counted row by row from the top-left, wrapping to 0 after the
        /// last.
        /// </summary>
        int frameID;
        /// <summary>
        /// Set by the first NextAnimationFrame call and never cleared; from then on Update advances
        /// the animation instead of resetting the UVs.
        /// </summary>
        bool aniStarted;

        #endregion

        #region Initialization
        /// <summary>
        /// Instantiates the sprite entity.
        /// </summary>
        public SpriteEntity(PlayScene owner, string textureAsset)
            : base(owner)
        {
            Texture = owner.Content.Load<Texture2D>(textureAsset);
            Tint = Color.White;
        }

        /// <summary>
        /// Loads the shared effect on the first call only. DrawBatch calls it too, so drawing works
        /// before any entity has built its quad.
        /// </summary>
        static void TryInitializeStatic()
        {
            if (Shader == null)
                Shader = new SpriteEffect(Engine.SharedContent.Load<Effect>(STR_SHADER_PATH));
        }

        void TryInitialize()
        {
            TryInitializeStatic();

            // Unit quad centred on the origin in the XZ plane; corner 0 takes the texture's
            // top-left and corner 2 its bottom-right.
            if (Vertices == null)
            {
                Vertices = new VertexPositionTexture[4];
                Vertices[0] = new VertexPositionTexture(new Vector3(-0.5f, 0, -0.5f), new Vector2(0, 0));
                Vertices[1] = new VertexPositionTexture(new Vector3(0.5f, 0, -0.5f), new Vector2(1, 0));
                Vertices[2] = new VertexPositionTexture(new Vector3(0.5f, 0, 0.5f), new Vector2(1, 1));
                Vertices[3] = new VertexPositionTexture(new Vector3(-0.5f, 0, 0.5f), new Vector2(0, 1));
            }
        }

        /// <summary>
        /// Draws a collection of sprite entities.
        /// </summary>
        /// <param name="scene">A scene where you want the sprites to be drawn</param>
        public static void DrawBatch(Scene scene)
        {
            TryInitializeStatic();
            // Entities that are not SpriteEntity become null here and are skipped in the loop
            // below.
            IEnumerable<SpriteEntity> batch = scene.Entities.Select(t => t as SpriteEntity);

            Shader.View = scene.Camera.ViewMatrix;
            Shader.Projection = scene.Camera.ProjectionMatrix;
            Shader.FarPlane = DiagramModel.Shader.FarPlane;
            Shader.ShipPosition = DiagramModel.Shader.ShipPosition;
            Shader.Opacity = 1;

            // Additive blending adds each sprite's colour to what is behind it, and DepthRead
            // tests depth without writing it, so sprites never hide each other. Both states stay
            // set on the device after the batch.
            Engine.Device.BlendState = BlendState.Additive;
            Engine.Device.DepthStencilState = DepthStencilState.DepthRead;

            foreach (SpriteEntity ent in batch)
            {                
                if (ent != null)
                {
                    // Per-sprite values must be set before Apply, which commits them for the draw
                    // below.
                    Shader.World = ent.World;
                    Shader.ShipPosition = ent.Position;
                    Shader.shader.Parameters["Texture"].SetValue(ent.Texture);
                    Shader.DiffuseColor = ent.Tint;
                    Shader.Apply();

                    if (ent.Vertices == null)
                        ent.TryInitialize();

                    Engine.Device.DrawUserIndexedPrimitives<VertexPositionTexture>(PrimitiveType.TriangleList, ent.Vertices, 0, 4, Indices, 0, 2);
                }

            }
        }
        #endregion

        #region Drawing
        /// <summary>
        /// Two triangles, 0-1-2 and 2-3-0, covering each quad.
        /// </summary>
        static short[] Indices = new short[] { 0, 1, 2, 2, 3, 0 };

        public void ResetUVs()
        {

            if (Vertices == null)
                TryInitialize();

            Vertices[0].TextureCoordinate = new Vector2(0f, 0f);
            Vertices[1].TextureCoordinate = new Vector2(1, 0f);
            Vertices[2].TextureCoordinate = new Vector2(1, 1);
            Vertices[3].TextureCoordinate = new Vector2(0, 1);
        }
        #endregion

        /// <summary>
        /// Once animation has started, advances one 64-pixel tile per update; before that, keeps
        /// the UVs on the whole texture.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (aniStarted)
                NextAnimationFrame();
            else
                ResetUVs();


            base.Update(gameTime);
        }

        public void NextAnimationFrame()
        {
            NextAnimationFrame(64);
        }

        /// <summary>
        /// Sets the UVs to the tile for frameID in a sheet of square tiles, then advances. Example:
        /// a 256x128 texture with 64-pixel tiles gives grid 4 and total 8. Frame 5 is column 1, row
        /// 1, so U spans 0.25 to 0.5 and V spans 0.5 to 1. A texture narrower than tileSize makes
        /// grid 0, and the modulo then divides by zero.
        /// </summary>
        public void NextAnimationFrame(int tileSize)
        {
            aniStarted = true;

            int grid = Texture.Width / tileSize;
            int total = grid * (Texture.Height / tileSize);

            int altID = frameID % grid;
            int idY = (frameID - altID) / grid;

            float ucBounds = (float)tileSize / (float)Texture.Width;
            float vcBounds = (float)tileSize / (float)Texture.Height;
            float px = altID == 0 ? 0 : (float)altID / (float)grid;
            float py = idY == 0 ? 0 : (float)idY / ((float)(Texture.Height / tileSize));

            if (Vertices == null)
                TryInitialize();

            Vertices[0].TextureCoordinate = new Vector2(px, py);
            Vertices[1].TextureCoordinate = new Vector2(px + ucBounds, py);
            Vertices[2].TextureCoordinate = new Vector2(px + ucBounds, py + vcBounds);
            Vertices[3].TextureCoordinate = new Vector2(px, py + vcBounds);


            // Fires once the last tile's UVs are set and before frameID wraps, so with 8 tiles it
            // runs on every eighth call.
            if (frameID == total - 1)
                if (AfterAnimation != null)
                    AfterAnimation(this);

            frameID++;

            if (frameID >= total)
            {
                frameID = 0;
            }
        }
    }

    /// <summary>
    /// A utility class to access the parameters of an Effect.
    /// </summary>
    public sealed class SpriteEffect
    {
        /// <summary>
        /// Effect parameter names that the properties below read and write.
        /// </summary>
        const string STR_TEXTURE = "Texture";
        const string STR_FAR_PLANE = "FarPlane";
        const string STR_DIFFUSE_COLOR = "DiffuseColor";
        const string STR_SHIP_POSITION = "ShipPosition";
        const string STR_PROJECTION = "Projection";
        const string STR_VIEW = "View";
        const string STR_WORLD = "World";

        public Effect shader;

        public Matrix World
        {
            get { return shader.Parameters[STR_WORLD].GetValueMatrix(); }
            set { shader.Parameters[STR_WORLD].SetValue(value); }
        }

        public Matrix View
        {
            get { return shader.Parameters[STR_VIEW].GetValueMatrix(); }
            set { shader.Parameters[STR_VIEW].SetValue(value); }
        }

        public Matrix Projection
        {
            get { return shader.Parameters[STR_PROJECTION].GetValueMatrix(); }
            set { shader.Parameters[STR_PROJECTION].SetValue(value); }
        }

        public Vector3 ShipPosition
        {
            get { return shader.Parameters[STR_SHIP_POSITION].GetValueVector3(); }
            set { shader.Parameters[STR_SHIP_POSITION].SetValue(value); }
        }

        /// <summary>
        /// Setter only; passes the colour as a Vector4 with components from 0 to 1.
        /// </summary>
        public Color DiffuseColor
        {
            set {shader.Parameters[STR_DIFFUSE_COLOR].SetValue(value.ToVector4()); }
        }

        public float Opacity
        {
            set { shader.Parameters["Opacity"].SetValue(value); }
        }

        public float FarPlane
        {
            get { return shader.Parameters[STR_FAR_PLANE].GetValueSingle(); }
            set { shader.Parameters[STR_FAR_PLANE].SetValue(value); }
        }

        public Texture2D Texture
        {
            get { return shader.Parameters[STR_TEXTURE].GetValueTexture2D(); }
            set { shader.Parameters[STR_TEXTURE].SetValue(value); }
        }

        /// <summary>
        /// Sets identity matrices, a white tint and a far plane of 10; ShipPosition, Opacity and
        /// Texture keep the effect's own values.
        /// </summary>
        public SpriteEffect(Effect effect)
        {
            shader = effect;
            World = Matrix.Identity;
            View = Matrix.Identity;
            Projection = Matrix.Identity;
            DiffuseColor = Color.White;
            FarPlane = 10;
        }

        /// <summary>
        /// Commits the current parameters by applying the first pass of the first technique; call
        /// it after setting them and before drawing.
        /// </summary>
        public void Apply()
        {
            shader.Techniques[0].Passes[0].Apply();
        }


        /// <summary>
        /// Sets transform, ship position and far plane together, switches sampler 0 to anisotropic
        /// clamping, then applies the first pass.
        /// </summary>
        public void Apply(ref Matrix world, ref Matrix view, ref Matrix projection, ref Vector3 shipPos, float farPlane)
        {
            World = world;
            View = view;
            Projection = projection;
            ShipPosition = shipPos;
            FarPlane = farPlane;
            shader.GraphicsDevice.SamplerStates[0] = SamplerState.AnisotropicClamp;
            shader.Techniques[0].Passes[0].Apply();

        }
    }
}
