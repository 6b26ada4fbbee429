/*
 * Compares floats by rounding both to a step, or to the nearest integer.
 */
using UnityEngine;

public static class FloatHelpers
{
    public static bool Approximately(this float f, float comparer, float power = 0.1f)
    {
        // The rounded results are compared with exact float equality, so step values that are not
        // exact in binary can still differ.
        if (f.Rounded(power) == comparer.Rounded(power))
            return true;

        return false;
    }

    public static bool AproximatelyInt(this float f, float comparer)
    {
        if (Mathf.RoundToInt(f) == Mathf.RoundToInt(comparer))
            return true;
        return false;
    }

    public static float Rounded(this float f, float power = 0.1f)
    {
        // With power 0.1, 1.26 becomes RoundToInt(12.6)=13, times 0.1, giving about 1.3.
        return Mathf.RoundToInt(f * (1f / power)) * power;
    }
}
