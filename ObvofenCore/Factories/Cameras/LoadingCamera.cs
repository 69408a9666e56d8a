/*
 * A fixed camera for the loading screen that looks straight down from five units above the origin.
 */
#region Using Statements

using Microsoft.Xna.Framework;

#endregion

namespace Obvofen.Core.Factories.Cameras
{
    public class LoadingCamera : Camera
    {
        public override Matrix ViewMatrix
        {
            get
            {
                // Forward serves as the up vector because Up is parallel to the view direction.
                return Matrix.CreateLookAt(Vector3.Up * 5, Vector3.Zero, Vector3.Forward);
            }
        }

        public LoadingCamera()
            : base(Engine.Device.Viewport.AspectRatio,0.001f,10f)
        {

        }
    }
}
