namespace Obvofen.Core
{
    using System;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;

    /// <summary>
    /// A wall segment that is tested against spheres and rays, with a cheap box rejection done
    /// first.
    /// </summary>
    public struct BoundingLine
    {
        /// <summary>
        /// One shared scratch slot for the ray result, used across every instance and by all
        /// callers, so concurrent use from more than one thread would clash.
        /// </summary>
        private static float? picking = 0f;

        private readonly BoundingBox Bounds;

        private readonly bool IsLineX;

        private readonly bool IsLineZ;

        private readonly float RayLength;

        private readonly Ray Ray;

        /// <summary>
        /// Initializes a new instance of the <see cref="BoundingLine"/> structure.
        /// </summary>
        /// <param name="v0">
        /// The first point.
        /// </param>
        /// <param name="v1">
        /// The second point.
        /// </param>
        public BoundingLine(ref Vector3 v0, ref Vector3 v1)
        {
            Vector3 min = Vector3.Min(v0, v1);
            Vector3 max = Vector3.Max(v0, v1);
            Vector3 normal = Vector3.Normalize(v0 - v1);
            this.Bounds = new BoundingBox(min, max);
            // A segment flat in X or in Z fills its own bounding box in the XZ plane, so the box
            // test alone settles hits for it.
            this.IsLineX = min.X == max.X;
            this.IsLineZ = min.Z == max.Z;
            this.RayLength = Vector3.Distance(min, max);
            // The ray starts at v1 and points toward v0; RayLength lets a sphere hit be limited to
            // the segment.
            this.Ray = new Ray(v1, normal);
        }

        /// <summary>
        /// Determines whether the line intersects the specified sphere.
        /// </summary>
        /// <param name="sphere">
        /// The sphere.
        /// </param>
        /// <returns>
        /// True if they intersect, false otherwise.
        /// </returns>
        public bool Intersects(ref BoundingSphere sphere)
        {
            if (!this.Bounds.Intersects(sphere))
            {
                return false;
            }

            if (this.IsLineX || this.IsLineZ)
            {
                return true;
            }

            this.Ray.Intersects(ref sphere, out picking);
            // A ray hit counts only when its distance is shorter than the segment's length.
            return picking.HasValue && picking.Value < this.RayLength;
        }

        /// <summary>
        /// Determines whether the line intersects the specified ray.
        /// </summary>
        /// <param name="ray">
        /// The ray.
        /// </param>
        /// <param name="maxDist">
        /// The maximum distance.
        /// </param>
        /// <returns>
        /// True of they intersect, false otherwise.
        /// </returns>
        public bool Intersects(ref Ray ray, float maxDist)
        {
            float? distance = this.Bounds.Intersects(ray);

            if (!distance.HasValue || distance.Value > maxDist)
            {
                return false;
            }

            if (this.IsLineX || this.IsLineZ)
            {
                return true;
            }

            float rayPosX = ray.Position.X;
            float rayPosZ = ray.Position.Z;
            // These hold the end point of each segment, not a direction: the ray reaches maxDist
            // steps of its direction, the line its own length.
            float rayDirX = rayPosX + ray.Direction.X * maxDist;
            float rayDirZ = rayPosZ + ray.Direction.Z * maxDist;
            float lineRayPosX = this.Ray.Position.X;
            float lineRayPosZ = this.Ray.Position.Z;
            float lineRayDirX = lineRayPosX + this.Ray.Direction.X * this.RayLength;
            float lineRayDirZ = lineRayPosZ + this.Ray.Direction.Z * this.RayLength;

            return LineToLineIntersection(rayPosX, rayPosZ, rayDirX, rayDirZ, lineRayPosX, lineRayPosZ, lineRayDirX, lineRayDirZ);
        }

        /// <summary>
        /// Determines whether two lines intersect or not.
        /// </summary>
        /// <returns>
        /// True, of they intersect, false otherwise.
        /// </returns>
        /// <param name="x1_">
        /// X1
        /// </param>
        /// <param name="y1_">
        /// Y1
        /// </param>
        /// <param name="x2_">
        /// X2
        /// </param>
        /// <param name="y2_">
        /// Y2
        /// </param>
        /// <param name="x3_">
        /// X3
        /// </param>
        /// <param name="y3_">
        /// Y3
        /// </param>
        /// <param name="x4_">
        /// X4
        /// </param>
        /// <param name="y4_">
        /// Y4
        /// </param>
        public static bool LineToLineIntersection(float x1_, float y1_, float x2_, float y2_, float x3_, float y3_, float x4_, float y4_)
        {
            var intersects = false;

            // Compares slopes and then the cross determinant, so parallel lines never intersect;
            // otherwise the crossing point must lie within both segments (t and u in 0..1). A
            // vertical line divides by zero in the slope test, giving infinity or NaN.
            if ((y2_ - y1_) / (x2_ - x1_) != (y4_ - y3_) / (x4_ - x3_))
            {
                var d = ((x2_ - x1_) * (y4_ - y3_)) - ((y2_ - y1_) * (x4_ - x3_));

                if (d != 0)
                {
                    var t = (((x3_ - x1_) * (y4_ - y3_)) - ((y3_ - y1_) * (x4_ - x3_))) / d;
                    var u = (((x3_ - x1_) * (y2_ - y1_)) - ((y3_ - y1_) * (x2_ - x1_))) / d;
                    intersects = t >= 0 && t <= 1 && u >= 0 && u <= 1;
                }
            }

            return intersects;
        }
    }
}
