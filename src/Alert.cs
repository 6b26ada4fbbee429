/*
 * Shows Android alert dialogs through EtceteraAndroid and, for two-button alerts, passes the
 * user's response to caller callbacks. AlertWithResponse keeps the callbacks in static fields and
 * subscribes them, plus internal handlers, to EtceteraAndroidManager events. The first click or
 * cancel runs an internal handler that removes all four subscriptions, so each callback fires at
 * most once per alert. The stored callbacks are static and shared by every call.
 */
using UnityEngine;
using System;

public static class Alert
{
    const string noConnectionTitle = "No Connection";
    const string noConnectionText = "We are unable to connect to the internet at this time. Please check your connection and try again";

    static Action<string> mAlertClicked;
    static Action mAlertCancelled;

    static string[] ok = new string[] { "OK" };

    public static void SimpleAlert(string title, string message)
    {
        EtceteraAndroid.showAlert(title, message, ok[0]);
    }

    public static void AlertWithButton(string title, string message, string button)
    {
        EtceteraAndroid.showAlert(title, message, button);
    }

    //NOTE must be length of two for cancel and action
    public static void AlertWithResponse(string title, string message, string[] buttons, Action<string> alertclicked, Action alertCancelled)
    {
        mAlertClicked = alertclicked;
        mAlertCancelled = alertCancelled;

        // Both buttons[0] and buttons[1] are read, so an array shorter than two throws here before
        // anything is subscribed.
        EtceteraAndroid.showAlert(title, message, buttons[0], buttons[1]);

        // The caller's callback is added before OnAlertClicked, so it runs first and the
        // unsubscribe happens after it.
        EtceteraAndroidManager.alertButtonClickedEvent += mAlertClicked;
        EtceteraAndroidManager.alertButtonClickedEvent += OnAlertClicked;

        EtceteraAndroidManager.alertCancelledEvent += mAlertCancelled;
        EtceteraAndroidManager.alertCancelledEvent += OnAlertCancelled;
    }

    static void OnAlertClicked(string result)
    {
        UnsubscribeOnResponses();
    }

    static void OnAlertCancelled()
    {
        UnsubscribeOnResponses();
    }

    static void UnsubscribeOnResponses()
    {
        // Removal uses the references stored in the static fields, so these must still hold the
        // delegates that were added.
        EtceteraAndroidManager.alertButtonClickedEvent -= mAlertClicked;
        EtceteraAndroidManager.alertButtonClickedEvent -= OnAlertClicked;

        EtceteraAndroidManager.alertCancelledEvent -= mAlertCancelled;
        EtceteraAndroidManager.alertCancelledEvent -= OnAlertCancelled;
    }
    
    public static void ShowConnectionError()
    {
        SimpleAlert(noConnectionTitle, noConnectionText);
        Debug.LogWarning("No Internet");
    }
}
