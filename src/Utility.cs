using System;
using System.Globalization;
using System.Text;
using Microsoft.Xna.Framework;

namespace TestChamber
{
    public static class Utility
    {
        /// <summary>
        /// Reads "x y w h".
        /// </summary>
        public static Rectangle ParseRectangle(string s)
        {
            string[] p = s.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            return new Rectangle(int.Parse(p[0], CultureInfo.InvariantCulture), int.Parse(p[1], CultureInfo.InvariantCulture),
                int.Parse(p[2], CultureInfo.InvariantCulture), int.Parse(p[3], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Reads "x y".
        /// </summary>
        public static Vector2 ParseVector2(string s)
        {
            string[] p = s.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            return new Vector2(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Appends the digits of number one char at a time, so no string is made.
        /// </summary>
        public static void AppendWithoutGarbage(StringBuilder sb, int number)
        {
            int div = 1;
            while (div <= number / 10)
                div *= 10;
            for (; div > 0; div /= 10)
                sb.Append((char)('0' + number / div % 10));
        }

        /// <summary>
        /// Wraps an angle to (-pi, pi].
        /// </summary>
        public static float WrapAngle(float angle)
        {
            return MathHelper.WrapAngle(angle);
        }

        public static Vector2 RadiansToVector2(float angle)
        {
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }
    }
}
