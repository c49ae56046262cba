/*
 * Static helpers that check for the editor platform, roll a percentage chance and look up the
 * scene's EventSystem.
 */
using UnityEngine;

public static class GameUtils {
	
	public const int MaxRollValue = 10000;


	public static bool IsEditor {
		get {
			bool isEditor = false;
			// Only the Windows and macOS editors count, so every other platform returns false.
			if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
				isEditor = true;
			}

			return isEditor;
		}
	}

	public static bool HasFill(float chance) 
	{
		// The int overload of Random.Range excludes its upper bound, so roll runs from 1 to 99,
		// and a chance of 50 succeeds on 50 of those 99 values.
		int  roll = UnityEngine.Random.Range(1, 100);
		if(roll <= chance) {
			return true;
		} else {
			return false;
		}
	}


    public static void CheckForEventSystem() {
        UnityEngine.EventSystems.EventSystem eventSystem = (UnityEngine.EventSystems.EventSystem)UnityEngine.Object.FindObjectOfType(typeof(UnityEngine.EventSystems.EventSystem));
        if (eventSystem == null) {
        }
    }

}
