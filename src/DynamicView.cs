/*
 * SetTween reuses or adds a TweenAlpha on the object, configures a 0-to-1 fade lasting the
 * navigation fade time, and leaves it disabled at its start.
 */
using Minotia.View;
using UnityEngine;

public class DynamicView {
    public static void SetTween(GameObject go) {
        TweenAlpha alpha = go.GetComponent<TweenAlpha>();
        if (alpha == null) {
            alpha = go.AddComponent<TweenAlpha>();
        }
        alpha.enabled = false;
        alpha.duration = MinotiaNavigationController.FadeTime;
        alpha.from = 0;
        alpha.to = 1;
        alpha.ResetToBeginning();
    }
}
