namespace Obvofen.Core
{
    using System.Collections.Generic;
    using System.Linq;
    using TalreNo;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;

    /// <summary>
    /// The level's wall lines, built from the world mesh index list, which is read as pairs of
    /// vertex indices.
    /// </summary>
    public class BoundingLineCollection
    {
        #region Constant Strings

        private const string STR_WORLD_MESH = "WorldMesh";

        #endregion

        private readonly BoundingLine[] items;

        /// <summary>
        /// The loop counter is static, so every instance shares it and calls must not overlap.
        /// </summary>
        private static int iter;

        /// <summary>
        /// Initializes a new instance of the <see cref="BoundingLineCollection"/> class.
        /// </summary>
        /// <param name="level">
        /// The level.
        /// </param>
        public BoundingLineCollection(ObvofenLevel level)
        {
            List<BoundingLine> lines = new List<BoundingLine>();
            var positions = level.Model.Map.Positions;
            var indices = level.Model.Map[STR_WORLD_MESH].Indices;

            iter = 0;
            // Assumes an even index count; an odd trailing index would read past the end of the
            // array.
            while (iter < indices.Length)
            {
                int i0 = indices[iter], i1 = indices[iter + 1];
                Vector3 v1 = positions[i0], v2 = positions[i1];
                lines.Add(new BoundingLine(ref v1, ref v2));
                iter += 2;
            }

            this.items = lines.ToArray();
        }

        /// <summary>
        /// Determines whether the line intersects any lines in the collection.
        /// </summary>
        /// <param name="sphere">
        /// The sphere.
        /// </param>
        /// <returns>
        /// True of they intersect, false otherwise.
        /// </returns>
        public bool Intersects(ref BoundingSphere sphere)
        {
            iter = 0;
            // Returns on the first hit, so an empty collection never intersects.
            while (iter < this.items.Length)
            {
                if (this.items[iter].Intersects(ref sphere))
                {
                    return true;
                }

                iter++;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the line intersects and lines in the collection.
        /// </summary>
        /// <param name="ray">
        /// The ray.
        /// </param>
        /// <param name="maxDist">
        /// The maximum dist.
        /// </param>
        /// <returns>
        /// True if they intersect, false otherwise.
        /// </returns>
        public bool Intersects(ref Ray ray, float maxDist)
        {
            iter = 0;
            while (iter < this.items.Length)
            {
                if (this.items[iter].Intersects(ref ray, maxDist))
                {
                    return true;
                }

                iter++;
            }

            return false;
        }
    }
}
