/*
 * Geometry helpers for one-dimensional ranges.
 */
using System;

namespace JALTEVIK.BusinessLogic.Helpers
{
    public static class AlgorithmHelper
    {
        /// <summary>
        /// Two ranges overlap when the smaller of their upper ends is at least the larger of their
        /// lower ends. The ends may be given in either order, and ranges that only touch count as
        /// overlapping. Example: [1,5] and [5,8] give min(5,8)=5 and max(1,5)=5, so the result is
        /// true.
        /// </summary>
        public static bool IsIntersection(long line1X1, long line1X2, long line2X1, long line2X2)
        {
            return (Math.Min(Math.Max(line1X1, line1X2), Math.Max(line2X1, line2X2)) >= Math.Max(Math.Min(line1X1, line1X2), Math.Min(line2X1, line2X2)));
        }
    }
}
