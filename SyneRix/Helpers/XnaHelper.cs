/*
 * Turns comma-separated number strings into XNA vectors and does small X/Z-plane math: an angle
 * from the difference of two points, and dropping a Vector3's Y.
 */
using System;
using System.Globalization;
using Microsoft.Xna.Framework;

namespace SyneRix.Helpers
{
    internal static class XnaHelper
    {
        /// <summary>
        /// Parts beyond those needed are ignored, too few throw IndexOutOfRangeException, and each
        /// part must parse as a float; "1.5,2" gives (1.5, 2).
        /// </summary>
        internal static Vector2 ParseVector2(String value)
        {
            // Decimals use a point whatever the current culture, so they never clash with the
            // comma separator.
            String[] split = value.Split(',');
            float x = float.Parse(split[0], CultureInfo.InvariantCulture);
            float y = float.Parse(split[1], CultureInfo.InvariantCulture);
            return new Vector2(x, y);
        }

        internal static Vector3 ParseVector3(String value)
        {
            String[] split = value.Split(',');
            float x = float.Parse(split[0], CultureInfo.InvariantCulture);
            float y = float.Parse(split[1], CultureInfo.InvariantCulture);
            float z = float.Parse(split[2], CultureInfo.InvariantCulture);
            return new Vector3(x, y, z);
        }

        internal static Vector4 ParseVector4(String value)
        {
            String[] split = value.Split(',');
            float x = float.Parse(split[0], CultureInfo.InvariantCulture);
            float y = float.Parse(split[1], CultureInfo.InvariantCulture);
            float z = float.Parse(split[2], CultureInfo.InvariantCulture);
            float w = float.Parse(split[3], CultureInfo.InvariantCulture);
            return new Vector4(x, y, z, w);
        }

        #region Vector2, Vector3 Extensions

        /// <summary>
        /// Calculates the angle between two vectors
        /// </summary>
        internal static float AngleBetweenVectors(Vector2 v0, Vector2 v1)
        {
            // Atan2 of v0 minus v1 gives the direction from v1 to v0 in radians, between -π and π;
            // v0 (0,1) and v1 (0,0) give π/2.
            return (float)Math.Atan2((v0.Y - v1.Y), (v0.X - v1.X));
        }

        internal static float AngleBetweenVectors(Vector3 v0, Vector3 v1)
        {
            // Only X and Z count, so Y is ignored, the same plane that ToVector2 keeps.
            return (float)Math.Atan2((v0.Z - v1.Z), (v0.X - v1.X));
        }

        #endregion

        internal static Vector2 ToVector2(this Vector3 vec)
        {
            // Z becomes the result's Y.
            return new Vector2(vec.X, vec.Z);
        }
    }
}
