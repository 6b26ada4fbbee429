// Stand-in for the rest of SRDebugger / SRF (the game holds some SRDebugger interfaces in
// src/SRDebugger): base behaviour, layer helper, the settings asset and the plain data types.
using System.Collections.Generic;
using UnityEngine;

// Named in usings only: the markers make the assembly export these namespaces.
namespace SRF { internal static class NamespaceMarker { } }
namespace SRF.Service { internal static class NamespaceMarker { } }

public abstract class SRMonoBehaviour : MonoBehaviour
{
}

public static class SRFGameObjectExtensions
{
    /// <summary>Sets the layer of the object and of every object below it.</summary>
    public static void SetLayerRecursive(this GameObject o, int layer)
    {
        o.layer = layer;
        foreach (Transform child in o.transform) child.gameObject.SetLayerRecursive(layer);
    }
}

namespace SRDebugger
{
    /// <summary>Loaded from Resources/SRDebugger/Settings when that file exists, else defaults.</summary>
    public class Settings : ScriptableObject
    {
        public enum TriggerPositions { TopLeft, TopRight, BottomLeft, BottomRight }

        static Settings instance;

        [SerializeField] int _debugLayer = 5;

        public int DebugLayer => _debugLayer;

        public static Settings Instance
        {
            get
            {
                if (instance == null) instance = Resources.Load<Settings>("SRDebugger/Settings");
                if (instance == null) instance = CreateInstance<Settings>();
                return instance;
            }
        }
    }

    public class BugReport
    {
        public string UserEmailAddress;
        public string UserDescription;
        public List<Services.ConsoleEntry> ConsoleLog = new List<Services.ConsoleEntry>();
    }
}

namespace SRDebugger.Services
{
    public class ConsoleEntry
    {
        public string Message;
        public string StackTrace;
        public int Count = 1;
    }
}
