// Stand-in for Prime31 (P31 core and the Etcetera Android plugin): native alerts show nothing;
// an alert with buttons answers with its first button through EtceteraAndroidManager on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

// Named in a using only: the marker makes the assembly export the namespace.
namespace P31 { internal static class NamespaceMarker { } }

namespace Prime31
{
    public class P31Error
    {
        public string message;

        public override string ToString() { return message; }
    }
}

public static class EtceteraAndroid
{
    public static void showAlert(string title, string message, string positiveButton)
    {
        EtceteraAndroidManager.Answer(title, message, positiveButton);
    }

    public static void showAlert(string title, string message, string positiveButton, string negativeButton)
    {
        EtceteraAndroidManager.Answer(title, message, positiveButton);
    }
}

/// <summary>Receives the (stand-in) native answers and raises them as events during its Update.</summary>
public class EtceteraAndroidManager : MonoBehaviour
{
    public static event Action<string> alertButtonClickedEvent;
    public static event Action alertCancelledEvent;

    static EtceteraAndroidManager instance;
    readonly Queue<string> answers = new Queue<string>();

    internal static void Answer(string title, string message, string button)
    {
        Debug.Log("Alert: " + title + " - " + message + " [" + button + "]");
        if (instance == null)
        {
            var go = new GameObject("EtceteraAndroidManager");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<EtceteraAndroidManager>();
        }
        instance.answers.Enqueue(button);
    }

    void Update()
    {
        while (answers.Count > 0)
        {
            string button = answers.Dequeue();
            alertButtonClickedEvent?.Invoke(button);
        }
    }
}
