/*
 * Computes the screen size in the first UIRoot's virtual units and stores it in width and height,
 * which stay 0 until a UIRoot is found.
 */
using System;
using UnityEngine;

public static class NGUIDisplaySize  {
     
    public static float width;
    public static float height;
     
    static UIRoot mRoot; 
     
    public static void CalculateSize()
    {
        if (mRoot == null)
        {
            mRoot = UnityEngine.Object.FindObjectOfType<UIRoot>();
        }
        
        if (mRoot == null)
        {
            return;
        }
         
        // For example, activeHeight 720 on a 1080-high screen gives a scale of about 0.667.
        float scale = ((float) mRoot.activeHeight) / ((float) Screen.height);
        width = Mathf.Ceil(((float) Screen.width) * scale);
        height = Mathf.Ceil(((float) Screen.height) * scale);
    }
}
