/*
 * Opponent card that shows a waiting icon after each reset and hides it once user info arrives.
 */
using UnityEngine;

public class VSMatchUIOtherUserObj : VSMatchUIUserObj
{
	public UISprite WaitingIcon;

	public override void ResetUI(bool isOwnUi)
	{
		base.ResetUI(isOwnUi);
		WaitingIcon.gameObject.SetActive(true);
	}
	public override void UpdateUserInfo(string userName, string profileURL)
	{
		base.UpdateUserInfo(userName, profileURL);
		WaitingIcon.gameObject.SetActive(false);
	}
}
