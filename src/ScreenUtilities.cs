/*
 * Static helpers that classify the screen's aspect ratio and scale manual sizes to the current
 * screen. The ratio is always the long side over the short side, so portrait and landscape share
 * one number, and orientation picks the enum value.
 */
using UnityEngine;

public static class ScreenUtilities
{
    public static AspectRatio CurrentAspectRatio(){
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;
        float aspect = 0f;
        bool landscape = screenWidth > screenHeight;
        if (screenWidth > screenHeight) {
            aspect = screenWidth / screenHeight;
        } else {
            aspect = screenHeight / screenWidth;
        }
        // The value is truncated, not rounded. For example, 1920x1080 gives 1.777…, which floors
        // from 17.77 to 17 and becomes 1.7. Likewise 1024x768 gives 1.3.
        aspect = Mathf.FloorToInt( aspect * 10) / 10.0f;
        if (aspect == 1.3f) {
            return ( landscape ) ? AspectRatio.FourThree : AspectRatio.ThreeFour;
        } else if (aspect == 1.5f) {
            return ( landscape ) ? AspectRatio.ThreeTwo : AspectRatio.TwoThree;
        } else if (aspect == 1.6f) {
            return ( landscape ) ? AspectRatio.EightFive : AspectRatio.FiveEight;
        } else if (aspect == 1.7f) {
            return ( landscape ) ? AspectRatio.SixteenNine : AspectRatio.NineSixteen;
        } 
        // A square screen (1.0) and any ratio not matched above end here.
        return AspectRatio.Unknown;
    }

    /// <summary>
    /// Uses the same long-over-short ratio for given sizes. For example, 2436x1125 returns about
    /// 2.165 when raw, or 2.1 otherwise.
    /// </summary>
    public static float CurrentPointRatio( float w, float h, bool raw = false ){
        float screenWidth = w;
        float screenHeight = h;
        float aspect = 0f;
        if (screenWidth > screenHeight) {
            aspect = screenWidth / screenHeight;
        } else {
            aspect = screenHeight / screenWidth;
        }
        if(!raw)
            aspect = Mathf.FloorToInt( aspect * 10) / 10.0f;
        return aspect;
    }

    /// <summary>
    /// Gives the fraction of the screen height left over after manualHeight, and is negative when
    /// manualHeight is larger than the screen.
    /// </summary>
    public static float HeightDifferential( float manualHeight ){
        return ( Screen.height - manualHeight ) / Screen.height; 
    }

    public static float WidthDifferential( float manualWidth ){
        return ( Screen.width - manualWidth ) / Screen.width; 
    }

    /// <summary>
    /// Keeps the screen's aspect. For example, a 16:9 screen with a height of 720 gives 1280.
    /// </summary>
    public static float CalculateWidthForHeight( float manualHeight ){
        return ((float)Screen.width/(float)Screen.height) * manualHeight;
    }

    public static float CalculateHeightForWidth( float manualWidth ){
        return ((float)Screen.height/(float)Screen.width) * manualWidth;
    }
}
