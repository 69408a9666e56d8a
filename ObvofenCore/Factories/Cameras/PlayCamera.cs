/*
 * A camera that looks down at its position from a point two units behind it (turned by RotationY)
 * and Zoom units above it.
 */
using TalreNo;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Factories.Cameras
{
    public class PlayCamera : Camera
    {
        float _Zoom = 2f;
        public float Zoom
        {
            get { return _Zoom; }
            // Any value outside 0.1 to 19 is pinned to the nearer end.
            set { _Zoom = MathHelper.Clamp(value, 0.1f, 19f); }
        }



        public override Matrix ViewMatrix
        {
            get
            {
                Matrix rotY = Matrix.CreateRotationY(MathHelper.ToRadians(RotationY));
                // Example: with RotationY 0 and Zoom 2 the eye sits at Position + (0, 2, 2),
                // looking at Position.
                Vector3 eyeOffset = Vector3.Transform(Vector3.Backward * 2, rotY) + Vector3.Up * Zoom;

                Vector3 up = Vector3.Transform(Vector3.Forward, rotY);
                Vector3 trans = Position + eyeOffset;
                return Matrix.CreateLookAt(trans, Position, up);

            }
        }

        public PlayCamera(Vector3 startPosition) : base(Engine.Device.Viewport.AspectRatio, 0.1f, 60f)
        {
            Position = startPosition;
        }

    }
}
