// Stand-in for EasyTouch's EasyJoystick: the game only looks the component up; input comes through CNJoystick.
using UnityEngine;

public class EasyJoystick : MonoBehaviour
{
}
