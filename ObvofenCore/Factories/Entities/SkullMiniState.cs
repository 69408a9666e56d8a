/*
 * Three SkullMini states: hidden, spinning and ejecting.
 */
namespace Obvofen.Core.Factories.Entities
{
    public enum SkullMiniState
    {
        Hidden, Spinning, Ejecting
    }
}
