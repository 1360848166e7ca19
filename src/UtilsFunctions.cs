/*
 * Folds angles above 180 down by 360; e.g. 270 becomes -90.
 */
using UnityEngine;

public static class UtilsFunctions
{
    public static float NormalizeAngle(float angle)
    {
        if (angle > 180f)
            angle -= 360f;

        return angle;
    }
}
