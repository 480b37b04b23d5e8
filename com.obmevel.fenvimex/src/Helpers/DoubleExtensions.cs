/*
 * Clamp limits a double to [min, max]: 5.Clamp(0, 3) gives 3, and when min exceeds max, max wins.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace com.obmevel.fenvimex.Helpers
{
    [Preserve(AllMembers = true)]
    public static class DoubleExtensions
    {
        public static double Clamp(this double self, double min, double max)
        {
            return Math.Min(max, Math.Max(self, min));
        }
    }
}
