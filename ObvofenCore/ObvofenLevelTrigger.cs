/*
 * A one-shot sphere trigger: HasTriggered reports true the first time the point is not disjoint
 * from the sphere, records that in Triggered, and returns false on every later call to the same
 * instance.
 */
using Microsoft.Xna.Framework;

namespace Obvofen.Core
{
    public struct ObvofenLevelTrigger
    {
        private ContainmentType tmpResult;
        public BoundingSphere Sphere;
        public bool Triggered;

        public ObvofenLevelTrigger(Vector3 pos, float radius)
        {
            Sphere = new BoundingSphere(pos, radius);
            Triggered = false;
            tmpResult = ContainmentType.Disjoint;
        }

        internal bool HasTriggered(ref Vector3 pos)
        {
            if (Triggered) return false;

            Sphere.Contains(ref pos, out tmpResult);

            Triggered = tmpResult != ContainmentType.Disjoint;
            return Triggered;
        }
    }
}
