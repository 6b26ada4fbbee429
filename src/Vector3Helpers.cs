/*
 * Extension methods on Vector3 for screen-bounds checks, component-wise arithmetic, tolerance
 * comparisons delegated to FloatHelpers, and in-place rounding and rotation. The ordering methods
 * compare the sums of the components, not lengths. The methods taking `this ref Vector3` change
 * the caller's variable instead of returning a new value.
 */
using UnityEngine;

public static class Vector3Helpers {

    /// <summary>
    /// Both bounds are exclusive and z is ignored: x of 0 or of Screen.width counts as off screen.
    /// </summary>
    public static bool IsOnScreen(this Vector3 v)
    {
        if (v.x >= Screen.width || v.x <= 0)
        {
            return false;
        }

        if (v.y < Screen.height && v.y > 0)
        {
            return true;
        }

        return false; 
    }

    /// <summary>
    /// Mathf.RoundToInt sends halves to the even integer, so (2.5, 3.5, -1.4) becomes (2, 4, -1).
    /// </summary>
    public static void RoundToInt(this ref Vector3 v)
    {
        v.x = Mathf.RoundToInt(v.x);
        v.y = Mathf.RoundToInt(v.y);
        v.z = Mathf.RoundToInt(v.z);
    }

    /// <summary>
    /// Compares x+y+z only: (3,0,0) beats (1,1,0.5) because 3 &gt; 2.5, while (1,-5,0) does not
    /// beat (0,0,0). Vectors with equal sums, such as (1,0,0) and (0,1,0), are neither greater nor
    /// less.
    /// </summary>
    public static bool GreaterThan(this Vector3 v3, Vector3 other)
    {
        float sum = v3.x + v3.y + v3.z;
        float sum2 = other.x + other.y + other.z;
        if (sum <= sum2)
        {
            return false; 
        }
        return true;
    }

    public static bool LessThan(this Vector3 v3, Vector3 other)
    {
        float sum = v3.x + v3.y + v3.z;
        float sum2 = other.x + other.y + other.z;
        if (sum >= sum2)
        {
            return false;
        }
        return true;
    }

    public static bool GreaterThanOrEqualTo(this Vector3 v3, Vector3 other)
    {
        float sum = v3.x + v3.y + v3.z;
        float sum2 = other.x + other.y + other.z;
        if (sum < sum2)
        {
            return false;
        }
        return true;

    }

    public static bool LessThanOrEqualTo(this Vector3 v3, Vector3 other)
    {
        float sum = v3.x + v3.y + v3.z;
        float sum2 = other.x + other.y + other.z;
        if (sum > sum2)
        {
            return false;
        }
        return true;

    }


    /// <summary>
    /// Same result as dividing the vector by 2.
    /// </summary>
    public static Vector3 Half(this Vector3 v3)
    {
        return new Vector3(v3.x / 2, v3.y / 2, v3.z / 2);
    }

    public static Vector3 Add(this Vector3 v3, Vector3 other)
    {
        Vector3 result = new Vector3();
        result.x = v3.x + other.x;
        result.y = v3.y + other.y;
        result.z = v3.z + other.z;
        return result;
    }

    public static Vector3 Subtract(this Vector3 v3, Vector3 other)
    {
        Vector3 result = new Vector3();
        result.x = v3.x - other.x;
        result.y = v3.y - other.y;
        result.z = v3.z - other.z;
        return result;
    }

    /// <summary>
    /// The same tolerance, power, is passed to FloatHelpers for every axis, and all three axes must
    /// pass.
    /// </summary>
    public static bool Approximately(this Vector3 v, Vector3 comparer, float power = 0.1f)
    {
        bool x = FloatHelpers.Approximately(v.x, comparer.x, power);
        bool y = FloatHelpers.Approximately(v.y, comparer.y, power);
        bool z = FloatHelpers.Approximately(v.z, comparer.z, power);
        if (x && y && z)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Each axis goes through FloatHelpers.AproximatelyInt, and all three must pass.
    /// </summary>
    public static bool ApproximatelyInt(this Vector3 v, Vector3 comparer)
    {
        bool x = FloatHelpers.AproximatelyInt(v.x, comparer.x);
        bool y = FloatHelpers.AproximatelyInt(v.y, comparer.y);
        bool z = FloatHelpers.AproximatelyInt(v.z, comparer.z);
        if (x && y && z)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The angle is in radians. The old y and z are copied first because v.y is overwritten before
    /// v.z is computed. For example, (0,1,0) at π/2 gives sin 1 and cos 0, so y becomes 0 and z
    /// becomes 1.
    /// </summary>
    public static void RotateX(this ref Vector3 v, float angle)
    {
        float x = Mathf.Sin(angle);
        float y = Mathf.Cos(angle);
        float temp = v.y;
        float temp2 = v.z;
        v.y = y * temp - x * temp2;
        v.z = y * temp2 + x * temp;
    }

    /// <summary>
    /// Rotates about the Y axis; (1,0,0) at π/2 becomes (0,0,-1).
    /// </summary>
    public static void RotateY(this ref Vector3 v, float angle)
    {
        float x = Mathf.Sin(angle);
        float y = Mathf.Cos(angle);
        float temp = v.x;
        float temp2 = v.z;
        v.x = y * temp + x * temp2;
        v.z = y * temp2 - x * temp;
    }

    /// <summary>
    /// Rotates about the Z axis; (1,0,0) at π/2 becomes (0,1,0).
    /// </summary>
    public static void RotateZ(this ref Vector3 v, float angle)
    {
        float x = Mathf.Sin(angle);
        float y = Mathf.Cos(angle);
        float temp = v.x;
        float temp2 = v.y;
        v.x = y * temp - x * temp2;
        v.y = y * temp2 + x * temp;
    }
}
