/*
 * Small vector helpers: parsing comma-separated floats into XNA vectors, measuring an angle on the
 * ground plane, flattening a Vector3 to X and Z, and comparing components exactly.
 */
using System;
using System.Globalization;
using Microsoft.Xna.Framework;

namespace Obvofen.Core.Helpers
{
    public static class XnaHelper
    {
        public static Vector2 ParseVector2(string value)
        {
            // Expects comma-separated floats with a point for decimals, such as "1.5,2", whatever
            // the current culture; too few parts throws IndexOutOfRangeException.
            String[] split = value.Split(new Char[] { ',' });
            Single x = Single.Parse(split[0], CultureInfo.InvariantCulture);
            Single y = Single.Parse(split[1], CultureInfo.InvariantCulture);

            return new Vector2(x, y);
        }

        public static Vector3 ParseVector3(string value)
        {
            // Follows the same rule as ParseVector2; any parts past those read are ignored.
            String[] split = value.Split(new Char[] { ',' });
            Single x = Single.Parse(split[0], CultureInfo.InvariantCulture);
            Single y = Single.Parse(split[1], CultureInfo.InvariantCulture);
            Single z = Single.Parse(split[2], CultureInfo.InvariantCulture);

            return new Vector3(x, y, z);
        }

        public static Vector4 ParseVector4(string value)
        {
            String[] split = value.Split(new Char[] { ',' });
            Single x = Single.Parse(split[0], CultureInfo.InvariantCulture);
            Single y = Single.Parse(split[1], CultureInfo.InvariantCulture);
            Single z = Single.Parse(split[2], CultureInfo.InvariantCulture);
            Single w  = Single.Parse(split[3], CultureInfo.InvariantCulture);

            return new Vector4(x, y, z, w);
        }

        public static Single AngleBetweenVectors(ref Vector2 v0, ref Vector2 v1)
        {
            // Returns the Atan2 angle in radians from v0 toward v1, with the Y difference negated.
            // From (0,0) to (1,0) gives 0, and to (0,-1) gives Pi/2.
            return (Single)Math.Atan2(v0.Y - v1.Y, v1.X - v0.X);
        }

        public static Single AngleBetweenVectors(ref Vector3 v0, ref Vector3 v1)
        {
            // Uses the same formula on X and Z and ignores Y.
            return (Single)Math.Atan2(v0.Z - v1.Z, v1.X - v0.X);
        }

        public static Vector2 ToVector2(this Vector3 vec)
        {
            // Drops Y and puts Z in the result's Y, matching the plane used by the Vector3 angle
            // above.
            return new Vector2(vec.X, vec.Z);
        }

        public static Boolean FastEquals(this Vector3 first, ref Vector3 second)
        {
            // Compares floats exactly with no tolerance, so values that differ only by rounding
            // are unequal.
            return first.X == second.X && first.Y == second.Y && first.Z == second.Z;
        }
    }
}
