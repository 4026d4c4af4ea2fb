/*
 * Global input-block flag plus a screen scale factor derived from BorderFit.PositionX.
 */
using UnityEngine;

public static class GeneralSettings
{
    public static bool IsBlockInput;

    public static float ScreenSize = 1.78f;

    public static float ScreenDifference = Mathf.Abs(BorderFit.PositionX) / ScreenSize;
}
