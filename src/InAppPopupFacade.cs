/*
 * Static entry point that forwards in-app popup requests to an editor UI controller kept in a
 * static field.
 */
using UnityEngine;

public class InAppPopupFacade  {


	private static SA_InApps_EditorUIController controller;



	private static SA_InApps_EditorUIController Controller {
		get {
			return controller;
		}
	}

	static InAppPopupFacade()
	{
	}


	public static void ShowInAppPopup(string title, string message, string LACKNENJNIP, System.Action<bool> LCBPJIBEEHJ = null) 
	{
		// All four arguments pass through unchanged, including LCBPJIBEEHJ when it is left at
		// null.
		Controller.ShowInAppPopup (title, message, LACKNENJNIP ,LCBPJIBEEHJ);
	}
}
