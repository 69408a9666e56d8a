/*
 * Six ship movement commands: forward, backward, two strafes and two rotations.
 */
namespace Obvofen.Core
{
    public enum ShipMovement
    {
        Forward, Backward, StrafeLeft, StrafeRight, RotateLeft, RotateRight
    }
}
