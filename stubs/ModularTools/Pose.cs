// Stand-in for ModularTools' Pose: a marker component on each character pose object that the loading screen toggles.
using UnityEngine;

namespace ModularTools
{
    public class Pose : MonoBehaviour
    {
    }
}
