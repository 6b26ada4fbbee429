// Small working replacement for CN Controls (on-screen joystick): the host drives CNJoystick with
// Hold(axis) / Release() instead of a finger.
using System;
using UnityEngine;

public abstract class CNAbstractController : MonoBehaviour
{
    /// <summary>Raised each frame the stick is held: (x, y, 0) in -1..1, and the controller.</summary>
    public static event Action<Vector3, CNAbstractController> ControllerMovedEvent;
    /// <summary>Raised once when the finger lets go.</summary>
    public static event Action<CNAbstractController> FingerLiftedEvent;

    protected void OnControllerMoved(Vector3 axis) { ControllerMovedEvent?.Invoke(axis, this); }
    protected void OnFingerLifted() { FingerLiftedEvent?.Invoke(this); }
}

public class CNJoystick : CNAbstractController
{
    Vector2 axis;

    public bool IsHeld { get; private set; }

    /// <summary>Holds the stick at axis (each component clamped to -1..1) until Release.</summary>
    public void Hold(Vector2 axis)
    {
        this.axis = new Vector2(Mathf.Clamp(axis.x, -1f, 1f), Mathf.Clamp(axis.y, -1f, 1f));
        IsHeld = true;
    }

    public void Release()
    {
        if (!IsHeld) return;
        IsHeld = false;
        axis = Vector2.zero;
        OnFingerLifted();
    }

    void Update()
    {
        if (IsHeld) OnControllerMoved(new Vector3(axis.x, axis.y, 0f));
    }

    void OnDisable() { Release(); }
}
