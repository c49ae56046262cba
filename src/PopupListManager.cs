/*
 * Keeps a process-wide stack of close callbacks for open popups, so that the Escape key closes the
 * most recent popup first or, when none are open, asks to quit. Each callback receives whether
 * Escape triggered the close and returns whether it should be removed from the stack. GetInstance
 * lazily builds a persistent GameObject with this component and creates the shared callback list.
 * Because that list is created only there, GetInstance must run before any other member is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupListManager : MonoBehaviour
{
	private static PopupListManager instance;
	/// <summary>
	/// Ordered by push, so the last element is the top; PopList and Escape close it when no
	/// specific callback is named.
	/// </summary>
	private static List<Func<bool, bool>> closeCallbacks;
	public static PopupListManager GetInstance()
	{
		if(null == instance)
		{
			GameObject gameObject = new GameObject();
			gameObject.name = "PopupListManagerObj";
			UnityEngine.Object.DontDestroyOnLoad(gameObject);
			instance = gameObject.AddComponent<PopupListManager>();
			closeCallbacks = new List<Func<bool, bool>>();
		}
		return instance;
	}
	/// <summary>
	/// Delegates already present (by Equals) are ignored, so pushing the same callback twice leaves
	/// one entry at its first position.
	/// </summary>
	public void PushList(Func<bool, bool> popupListCloseCallback)
	{
		if(!ContainCloseCallback(popupListCloseCallback))
		{
			closeCallbacks.Add(popupListCloseCallback);
		}
	}
	/// <summary>
	/// Returns true whenever the callback is found and invoked, even if it keeps itself on the
	/// stack; returns false only for an empty stack or an unregistered callback.
	/// </summary>
	public bool PopList(Func<bool, bool> callback = null, bool bEscapeKey = false)
	{
		if(closeCallbacks.Count == 0)
		{
			return false;
		}
		if(null == callback)
		{
			callback = closeCallbacks[closeCallbacks.Count - 1];
		}
		if(closeCallbacks.Find((Func<bool, bool> item) => item.Equals(callback)) == null)
		{
			return false;
		}
		// A callback returning false keeps its entry, letting a popup refuse to close.
		if(callback(bEscapeKey))
		{
			closeCallbacks.Remove(callback);
		}
		return true;
	}
	/// <summary>
	/// If the callback was removed before the delay ends, the delayed PopList finds nothing and
	/// returns false.
	/// </summary>
	public void DelayPopList(Func<bool, bool> func, float delayTime)
	{
		StartCoroutine(ExecDelayPopupList(func, delayTime));
	}
	private IEnumerator ExecDelayPopupList(Func<bool, bool> func, float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		PopList(func);
	}
	public bool ContainCloseCallback(Func<bool, bool> closeCallback)
	{
		return closeCallbacks.Find((Func<bool, bool> item) => item.Equals(closeCallback)) != null;
	}
	private void Update()
	{
		if(Input.GetKeyDown(UnityEngine.KeyCode.Escape))
		{
			// With popups open, Escape pops the top one with the escape flag set to true;
			// otherwise it shows a two-button quit confirmation.
			if(closeCallbacks.Count > 0)
			{
				PopList(null, true);
				SoundCenter.GetInstance().PlaySound("Sounds/Common/CancelBackkeySnd", false, 1f, 0f, 1f, null);
			}
			else
			{
				MessageBox instance = MessageBox.GetInstance();
				string message = LocalizeModule.GetValue("ExitGame", "정말로 종료 하시겠습니까?");
				string[] button = new string[2]
				{
					LocalizeModule.GetValue("YES", "예"),
					LocalizeModule.GetValue("NO", "아니오")
				};
				// Only one action is supplied, and it quits the application.
				Action<object>[] callback = new Action<object>[1]
				{
					delegate(object result)
					{
						Application.Quit();
					}
				};
				instance.ShowMessage(message, button, callback, null, 0f, false, null, true, null, false);
			}
		}
	}
}
