/*
 * Static entry point that forwards notifications, with their GameDifficulty, to an editor UI
 * controller kept in a static field.
 */
using UnityEngine;

public class NotificationFacade {


	private static SA_Notifications_EditorUIController controller;

	private static SA_Notifications_EditorUIController Controller {
		get {
			return controller;
		}
	}

	static NotificationFacade() {
	}

	public static void ShowNotification(string title, string message, GameDifficulty difficulty) {
		// The call is forwarded only in the Windows or macOS editor, and does nothing elsewhere.
		if (GameUtils.IsEditor) {
			Controller.ShowNotification (title, message, difficulty);
		}
	}

}
