/*
 * One method shows or hides a panel, optionally at once, and returns a bool.
 */
using UnityEngine;

public interface IPanelLauncher
{
	bool 	LaunchPanel(bool show, bool immediate=false);
}
