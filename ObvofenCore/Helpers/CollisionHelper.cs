/*
 * Holds static geometry tests on the XZ plane, and the class is marked obsolete. They test whether
 * a sphere straddles the vertical plane through two points, or whether a point lies near the line
 * through them. CheckCollision intersects a ray's XZ direction segment with the segment between
 * two vertices and reports only whether they meet.
 */
using System;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Helpers
{
    [Obsolete("This stuff is handled now by the BoundingLine class, so no longer needed")]
    public static class CollisionHelper
    {
        public static bool Test(Vector3 lineFrom, Vector3 lineTo, BoundingSphere collider)
        {
            // The plane is vertical through both points and unbounded, so a sphere past either end
            // of the segment can still count.
            var plane = new Plane(lineFrom, lineTo, lineTo + Vector3.Up);
            return collider.Intersects(plane) == PlaneIntersectionType.Intersecting;
        }

        public static bool Test(Vector3 lineFrom, Vector3 lineTo, Vector3 point)
        {
            return DistanceFromLine(lineFrom, lineTo, point) < 0.05f;
        }

        public static float DistanceFromLine(Vector3 A, Vector3 B, Vector3 P)
        {
            // Perpendicular distance to the infinite line through A and B in XZ: cross product
            // over length. Worked case: A (0,0,0), B (2,0,0), P (1,0,3) gives 6 / 2 = 3. If A and
            // B coincide in XZ, the length is 0 and the double division gives NaN or infinity.
            double normalLength = hypot((B.X - A.X), (B.Z - A.Z));
            double distance = Math.Abs((P.X - A.X) * (B.Z - A.Z) - (P.Z - A.Z) * (B.X - A.X)) / normalLength;
            return Convert.ToSingle(distance);
        }

        public static double hypot(double a, double b)
        {
            return Math.Sqrt(Math.Pow(a, 2) + Math.Pow(b, 2));
        }

        public static LineCollisionResult CheckCollision(Ray ray, Vector3 vertex1, Vector3 vertex2)
        {
            var p1 = new Vector2(vertex1.X, vertex1.Z);
            var p2 = new Vector2(vertex2.X, vertex2.Z);

            var rayStart = new Vector2(ray.Position.X, ray.Position.Z);
            // The end point is taken along the ray direction, one unit long.
            var rayEnd = rayStart + new Vector2(ray.Direction.X, ray.Direction.Z);

            // After dividing by denom, the first value is the fraction along the ray segment and
            // the second is the fraction along the vertex segment.
            var lineParam = (rayEnd.X - rayStart.X) * (p1.Y - rayStart.Y) - (rayEnd.Y - rayStart.Y) * (p1.X - rayStart.X);

            var rayParam = (p2.X - p1.X) * (p1.Y - rayStart.Y) - (p2.Y - p1.Y) * (p1.X - rayStart.X);
            var denom = (rayEnd.Y - rayStart.Y) * (p2.X - p1.X) - (rayEnd.X - rayStart.X) * (p2.Y - p1.Y);

            var doesCollide = false;
            var lineCollide = false;
            var collisionPoint = Vector2.Zero;

            // A near-zero denom means the directions are parallel; a hit is reported only when
            // both numerators are also near zero, that is, the segments lie on one line.
            if (Math.Abs(denom) <= 0.00001f)
            {
                if (Math.Abs(lineParam) <= 0.00001f && Math.Abs(rayParam) <= 0.00001f)
                {
                    // The lines are parallel.
                    doesCollide = lineCollide = true;
                    collisionPoint = (p1 + p2)/2;
                }
            }
            else
            {
                lineParam /= denom;
                rayParam /= denom;

                // Worked case: ray at the origin heading +X, vertices (0.5,0,-1) and (0.5,0,1):
                // values -1 and -1 over -2 give 0.5 and 0.5, both in 0..1, so they collide at x =
                // 0.5.
                if (lineParam >= 0.0f && lineParam <= 1.0f && rayParam >= 0.0f && rayParam <= 1.0f)
                {
                    doesCollide = true;
                }
            }
            
            // Only DidCollide is filled; NewVelocity and CollisionPoint stay null.
            return new LineCollisionResult
                {
                    DidCollide = doesCollide || lineCollide
                };
        }

        /// <summary>
        /// Checks if a point is within the rectangle created by the floor and roof points.
        /// </summary>
        /// <returns><c>true</c> if the needle is between floor and roof; otherwise, <c>false</c>.</returns>
        private static bool CheckBetweenPoints(Vector3 floor, Vector3 roof, Vector3 needle)
        {
            //we don't have a Y value, (not on a yaxis for now)
            bool XCheck = ((floor.X < roof.X) ? needle.X >= floor.X && needle.X <= roof.X : needle.X >= roof.X && needle.X <= floor.X);
            // The bounds are inclusive and hold in either corner order; for example floor (2,0,0)
            // and roof (0,0,2) accept needle (1,0,1).
            bool ZCheck = ((floor.Z < roof.Z) ? needle.Z >= floor.Z && needle.Z <= roof.Z : needle.Z >= roof.Z && needle.Z <= floor.Z);

            return (XCheck && ZCheck);
        }



        /// <summary>
        /// Used as the return type of the CheckCollision() method
        /// </summary>
        public struct LineCollisionResult
        {
            public Vector3? NewVelocity;
            public Vector3? CollisionPoint;
            public bool DidCollide;
        }
    }
}
