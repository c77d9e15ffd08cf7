namespace TestChamber
{
    /// <summary>
    /// Cubic easing.
    /// </summary>
    static class Cubic
    {
        /// <summary>
        /// Eases in from b by the change c over the duration d; t is the time so far.
        /// </summary>
        public static float EaseIn(float t, float b, float c, float d)
        {
            t /= d;
            return c * t * t * t + b;
        }
    }
}
