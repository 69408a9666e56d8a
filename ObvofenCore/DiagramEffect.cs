/*
 * Wraps a compiled shader effect so callers set its world, view, projection, ship position,
 * diffuse colour and far-plane parameters through typed properties instead of by name. Each
 * property getter and setter goes straight to the effect parameter with the matching string, so
 * the effect object holds the state and nothing is cached here. Callers set the properties, then
 * call an Apply overload, which applies the first pass of the first technique. A value set after
 * Apply reaches the GPU only on the next Apply.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Obvofen.Core
{
    public sealed class DiagramEffect
    {
        /// <summary>
        /// These strings must match parameter names declared in the loaded effect, because each
        /// property looks its parameter up by name on every access.
        /// </summary>
        private const string STR_WORLD = "World";
        private const string STR_VIEW = "View";
        private const string STR_PROJECTION = "Projection";
        private const string STR_SHIP_POS = "ShipPosition";
        private const string STR_DIFFUSE_COLOR = "DiffuseColor";
        private const string STR_FAR_PLANE = "FarPlane";
        private Effect shader;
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
            get { return shader.Parameters[STR_SHIP_POS].GetValueVector3(); }
            set { shader.Parameters[STR_SHIP_POS].SetValue(value); }
        }
        public Color DiffuseColor
        {
            // The colour is stored as a Vector4 with components from 0 to 1, so the getter
            // rebuilds a Color from it.
            get { return new Color(shader.Parameters[STR_DIFFUSE_COLOR].GetValueVector4()); }
            set { shader.Parameters[STR_DIFFUSE_COLOR].SetValue(value.ToVector4()); }
        }
        public float FarPlane
        {
            get { return shader.Parameters[STR_FAR_PLANE].GetValueSingle(); }
            set { shader.Parameters[STR_FAR_PLANE].SetValue(value); }
        }

        public DiagramEffect(Effect effect)
        {
            shader = effect;
        }

        public void Apply()
        {
            // This overload always overwrites FarPlane with 50 before applying, so a far plane set
            // earlier through the property is replaced.
            FarPlane = 50f;
            shader.Techniques[0].Passes[0].Apply();
        }

        /// <summary>
        /// Sets every parameter except DiffuseColor, which keeps the value last written.
        /// </summary>
        public void Apply(Matrix world, ref Matrix view, ref Matrix projection, Vector3 shipPos, float farPlane)
        {
            World = world;
            View = view;
            Projection = projection;
            ShipPosition = shipPos;
            FarPlane = farPlane;
            shader.Techniques[0].Passes[0].Apply();
        }

    }
}
