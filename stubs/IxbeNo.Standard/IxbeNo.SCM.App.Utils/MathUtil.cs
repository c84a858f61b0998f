// Stand-in for the platform maker's standard modules: the supply chain's rounding (half away from zero).
using System;

namespace IxbeNo.SCM.App.Utils
{
    public static class MathUtil
    {
        public static decimal Round(decimal value, int digits)
        {
            return Math.Round(value, digits, MidpointRounding.AwayFromZero);
        }
    }
}
