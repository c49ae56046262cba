// Stand-in for Stan's Assets editor UI controllers (SA_InApps_EditorUIController,
// SA_Notifications_EditorUIController): the editor's fake purchase popup and notification.
// Not rebuilt: the purchase popup answers unpaid, a notification is only logged.
using System;
using UnityEngine;

public class SA_InApps_EditorUIController : MonoBehaviour
{
    public void ShowInAppPopup(string title, string message, string text, Action<bool> callback = null)
    {
        if (callback != null)
            callback(false);
    }
}

public class SA_Notifications_EditorUIController : MonoBehaviour
{
    public void ShowNotification(string title, string message, GameDifficulty type)
    {
        Debug.Log(string.Format("Notification [{0}] {1}: {2}", type, title, message));
    }
}
