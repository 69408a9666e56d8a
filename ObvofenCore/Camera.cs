#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Obvofen.Core;
#endregion

namespace Obvofen.Core
{
    /// <summary>
    /// A basic 3d camera.
    /// </summary>
    public abstract class Camera
    {
        #region Initialization

        /// <summary>
        /// Constructs a new camera object.
        /// </summary>
        /// <param name="aspectRatio">The aspect ratio of the viewport.</param>
        /// <param name="nearPlane">The projection near plane distance.</param>
        /// <param name="farPlane">The projection far plane distance.</param>
        public Camera(float aspectRatio, float nearPlane, float farPlane)
        {
            // Camera with a projection fixed at construction; subclasses supply only the view.
            this.AspectRatio = aspectRatio;
            this.NearPlane = nearPlane;
            this.FarPlane = farPlane;
            this.RotationY = 0f;

            // FieldOfView is read only here. Its initializer gives 90 degrees (pi/2 radians), and
            // changing it later has no effect on the readonly ProjectionMatrix.
            float fov = MathHelper.ToRadians(FieldOfView);
            // CreatePerspectiveFieldOfView throws ArgumentOutOfRangeException unless 0 < near <
            // far and the angle lies between 0 and pi.
            this.ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(fov, AspectRatio, NearPlane, FarPlane);
        }

        #endregion
        #region Properties

        /// <summary>
        /// Settings to configure your game's Field-Of-View (FOV); default is 90 degrees.
        /// </summary>
        public float FieldOfView = 90f;

        /// <summary>
        /// The near clipping plane of the view frustum (i.e. how close the projection draws).
        /// </summary>
        public readonly float NearPlane;

        /// <summary>
        /// The far clipping plane of the view frustum (i.e. how far the projection draws).
        /// </summary>
        public readonly float FarPlane;

        /// <summary>
        /// A value indicating the resolution ratio of the viewport.
        /// </summary>
        public float AspectRatio;

        /// <summary>
        /// The eye or location of the camera.
        /// </summary>
        public Vector3 Position;

        /// <summary>
        /// Gets or sets the orientation of the camera.
        /// </summary>
        public float RotationY;

        /// <summary>
        /// The look-at target of the camera.
        /// </summary>
        public abstract Matrix ViewMatrix { get; }

        /// <summary>
        /// The perspective projection matrix which determines how the 3D image is sized to your 2D screen.
        /// </summary>
        public readonly Matrix ProjectionMatrix;

        #endregion

        #region Methods

        /// <summary>
        /// Updates the camera.
        /// </summary>
        /// <param name="gameTime"></param>
        public virtual void Update(GameTime gameTime)
        {
        }

        #endregion
    }
}
