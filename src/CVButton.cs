/*
 * Disables its NGUI button on a click and passes itself to an optional delegate, so a listener can
 * read header and message.
 */
using UnityEngine;

public class CVButton : MonoBehaviour {

    private UIButton button;
    public CVButtonPressDelegate onCVButtonPress;
    public string header = string.Empty;
    [Multiline]
    public string message = string.Empty;

    private void Start () {
        button = GetComponent<UIButton> ();
        UIEventListener.Get ( gameObject ).onClick += handleClick;
    }

    private void handleClick( GameObject go ){
        // The button stays disabled after one press until other code re-enables it.
        button.isEnabled = false;
        if( onCVButtonPress != null )
            onCVButtonPress( this );
    }
}
