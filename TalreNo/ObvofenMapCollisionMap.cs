using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace TalreNo
{
    /// <summary>
    /// Defines a collision map, for use in collision detection based on the node system.
    /// </summary>
    public class ObvofenMapCollisionMap
    {
        /// <summary>
        /// Gets all <see cref="BoundingSphere"/> values that are generated from the colliders.
        /// </summary>
        [ContentSerializer]
        public BoundingSphere[] Elements { get; private set; }

        /// <summary>
        /// A flag combination; None (0) means no collision.
        /// </summary>
        [ContentSerializer]
        public ObvofenMapCollisionTrait Traits { get; set; }

        /// <summary>
        /// Parameterless constructor for content deserialization; Elements stays null and Traits
        /// None until set.
        /// </summary>
        public ObvofenMapCollisionMap()
        {

        }

        /// <summary>
        /// Creates a new <see cref="ObvofenMapCollisionMap"/> instance from a <see cref="ObvofenMap"/>.
        /// </summary>
        /// <param name="diagram">The source document to generate colliders from.</param>
        /// <param name="meshName">The name of the mesh to test for collision detection.</param>
        public ObvofenMapCollisionMap(ObvofenMap diagram, string meshName) : this(diagram, meshName, 0.15f, 0.15f)
        {

        }

        /// <summary>
        /// Creates a new <see cref="ObvofenMapCollisionMap"/> instance from a <see cref="ObvofenMap"/>.
        /// </summary>
        /// <param name="diagram">The source document to generate colliders from.</param>
        /// <param name="meshName">The name of the mesh to test for collision detection.</param>
        /// <param name="spacing">The amount of space between spheres.</param>
        /// <param name="radius">The radius of the bounding spheres themselves.</param>
        public ObvofenMapCollisionMap(ObvofenMap diagram, string meshName, float spacing, float radius)
        {
            // Throws if there is no mesh with this name, because the lookup result is used
            // directly.
            var indices = diagram[meshName].Indices;
            var list = new List<BoundingSphere>();

            for (int i = 0; i < indices.Length; i += 2)
            {
                Vector3 posA = diagram.Positions[indices[i + 0]];
                Vector3 posB = diagram.Positions[indices[i + 1]];

                float dist = Vector3.Distance(posA, posB);

                // The number of spheres per segment is the segment length divided by spacing,
                // rounded up. For example, length 1 with spacing 0.15 places 7 spheres at t = 0,
                // 0.15, ..., 0.9; the end point itself is never sampled.
                float collidersF = dist / spacing;
                // A zero-length segment gives NaN here and an inner loop that never runs, so it
                // produces no spheres.
                float lerpVal = spacing / dist;

                for (int j = 0; j < collidersF; j++)
                {
                    var sample = Vector3.Lerp(posA, posB, lerpVal * j);
                    list.Add(new BoundingSphere(sample, radius));
                }
            }

            this.Elements = list.ToArray();

            // Prefixes are compared case-insensitively and the first match wins, so a new prefix
            // that begins another must go before it. Unmatched names get None.
            string meshNameLow = meshName.ToLower();

            // Anim, floor, ramp and wall all give Contact, since Animation and Floor equal it.
            // Combined entries add bits: lava is 2 | 4 = 6, slime 1024 | Contact, ice 32 | Contact.
            if (meshNameLow.StartsWith("anim"))
                this.Traits = ObvofenMapCollisionTrait.Animation;
            else if (meshNameLow.StartsWith("floor"))
                this.Traits = ObvofenMapCollisionTrait.Floor;
            else if (meshNameLow.StartsWith("ramp"))
                this.Traits = ObvofenMapCollisionTrait.Floor;
            else if (meshNameLow.StartsWith("rail"))
                this.Traits = ObvofenMapCollisionTrait.Bounce;
            else if (meshNameLow.StartsWith("wall"))
                this.Traits = ObvofenMapCollisionTrait.Contact;
            else if (meshNameLow.StartsWith("door"))
                this.Traits = ObvofenMapCollisionTrait.Door;
            else if (meshNameLow.StartsWith("lava"))
                this.Traits = ObvofenMapCollisionTrait.Damage | ObvofenMapCollisionTrait.Bounce;
            else if (meshNameLow.StartsWith("bouncer"))
                this.Traits = ObvofenMapCollisionTrait.Bounce;
            else if (meshNameLow.StartsWith("slime"))
                this.Traits = ObvofenMapCollisionTrait.Snare | ObvofenMapCollisionTrait.Floor;
            else if (meshNameLow.StartsWith("trap"))
                this.Traits = ObvofenMapCollisionTrait.Damage | ObvofenMapCollisionTrait.Floor;
            else if (meshNameLow.StartsWith("kill"))
                this.Traits = ObvofenMapCollisionTrait.Damage | ObvofenMapCollisionTrait.Kill;
            else if (meshNameLow.StartsWith("trigger"))
                this.Traits = ObvofenMapCollisionTrait.Trigger;
            else if (meshNameLow.StartsWith("switch"))
                this.Traits = ObvofenMapCollisionTrait.Trigger;
            else if (meshNameLow.StartsWith("ice"))
                this.Traits = ObvofenMapCollisionTrait.Slippery | ObvofenMapCollisionTrait.Floor;
            else if (meshNameLow.StartsWith("underground"))
                this.Traits = ObvofenMapCollisionTrait.Stealth;
            else if (meshNameLow.StartsWith("loop"))
                this.Traits = ObvofenMapCollisionTrait.Path;
            else if (meshNameLow.StartsWith("path"))
                this.Traits = ObvofenMapCollisionTrait.Path;
            else if (meshNameLow.StartsWith("fog"))
                this.Traits = ObvofenMapCollisionTrait.None;
            else if (meshNameLow.StartsWith("cloud"))
                this.Traits = ObvofenMapCollisionTrait.None;
            else if (meshNameLow.StartsWith("lantern"))
                this.Traits = ObvofenMapCollisionTrait.None;
            else if (meshNameLow.StartsWith("tree"))
                this.Traits = ObvofenMapCollisionTrait.None;
            else if (meshNameLow.StartsWith("water"))
                this.Traits = ObvofenMapCollisionTrait.Swim;
            else if (meshNameLow.StartsWith("aura"))
                this.Traits = ObvofenMapCollisionTrait.Breathe;
            else if (meshNameLow.StartsWith("transport"))
                this.Traits = ObvofenMapCollisionTrait.Transport;
            else if (meshNameLow.StartsWith("spawn"))
                this.Traits = ObvofenMapCollisionTrait.Spawn;
            else
                this.Traits = ObvofenMapCollisionTrait.None;
        }

        /// <summary>
        /// Tests whether any of the <see cref="BoundingSphere"/> elements intersects the specified one.
        /// </summary>
        /// <param name="sphere">The sphere to test against.</param>
        /// <param name="maxDistance">The maximum distance to test against.</param>
        /// <returns>True if the <see cref="BoundingSphere"/> collided with any collider.</returns>
        public bool TestCollision(BoundingSphere sphere, float maxDistance)
        {
            for (int i = 0; i < Elements.Length; i++) {
                if (Elements[i].Intersects(sphere))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Tests whether any of the <see cref="BoundingSphere"/> elements intersects the specified one.
        /// </summary>
        /// <param name="ray">The ray to test with.</param>
        /// <param name="maxDistance">The maximum distance to test against.</param>
        /// <returns>True if the <see cref="Ray"/> collided with any collider.</returns>
        public bool TestCollision(Ray ray, float maxDistance)
        {
            for (int i = 0; i < Elements.Length; i++) {
                var intersects = ray.Intersects(Elements[i]);

                if (intersects != null && intersects.Value < maxDistance)
                    return true;
            }

            return false;
        }
    }
}
