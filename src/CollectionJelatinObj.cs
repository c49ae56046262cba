/*
 * Displays one jelly tile in the collection view. LoadImg picks the texture by collection and
 * jelly index and shows locked tiles as a dimmed black silhouette. Only unlocked tiles can play
 * the looping animation, which starts after a staggered delay. GetJelatin unlocks a tile and plays
 * a short downward bounce along a path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GARRONIX;

public class CollectionJelatinObj : MonoBehaviour
{
	public UITexture JelatinTexture;
	public Animator animator;
	public UISprite newIconSprite;

	/// <summary>
	/// Gates PlayJelatinAni; set on every LoadImg.
	/// </summary>
	public bool IsUnlocked;
	
	public void Init()
	{
		newIconSprite.gameObject.SetActive(false);
		animator.SetInteger("jelatinState", 0);
	}
	
	public void LoadImg(int collectionIndex, int jellyIndex, bool isUnlocked, bool isNew = false)
	{
		this.IsUnlocked = isUnlocked;
		JelatinTexture.mainTexture = Resources.Load(string.Format("Images/CollectionPanel/jelly{0}_{1}", collectionIndex, jellyIndex)) as Texture;
		JelatinTexture.color = !isUnlocked ? Color.black : Color.white;
		JelatinTexture.alpha = !isUnlocked ? 0.5f : 1f;
		newIconSprite.gameObject.SetActive(isNew);
		if (isNew && LocalizeModule.GetInstance().IsChineseSystem)
		{
			this.newIconSprite.spriteName = !LocalizeModule.GetInstance().IsChineseOriginal() ? "newIcon_cnTD" : "newIcon_cn";
		}
		// Locked tiles also cancel any pending delayed start and put the animator back to state 0.
		if (!isUnlocked)
		{
			StopJelatinAni();
		}
	}
	
	public void PlayJelatinAni(int collectionIndex, int jellyIndex, float order)
	{
		if (!IsUnlocked)
		{
			return;
		}
		// Cancels a pending delayed start so restarts do not stack. The coroutine is started by
		// name, so renaming PlayAni breaks it. For example, jellyIndex 3 with order 2 waits 0.6 +
		// 0.16 = 0.76 s.
		StopAllCoroutines();
		StartCoroutine("PlayAni", jellyIndex * 0.2f + order * 0.08f);
	}
	
	public void StopJelatinAni()
	{
		StopAllCoroutines();
		if (animator.isInitialized)
		{
			animator.SetInteger("jelatinState", 0);
		}
	}
	
	IEnumerator PlayAni(float delaySeconds)
	{
		animator.SetInteger("jelatinState", 0);
		yield return new WaitForSeconds(delaySeconds);
		animator.SetInteger("jelatinState", 1);
	}
	
	public void GetJelatin(int collectionIndex, int jellyIndex)
	{
		// Passing no isNew flag hides the new icon.
		LoadImg(collectionIndex, jellyIndex, true);
		StartCoroutine(GetJelatinEffect());
	}
	
	IEnumerator GetJelatinEffect()
	{
		GarronixButtonScale buttonScale = transform.GetComponent<GarronixButtonScale>();
		if (buttonScale == null)
		{
			buttonScale = gameObject.AddComponent<GarronixButtonScale>();
		}
		buttonScale.OnHoverForce(true, 1, 0, -1, 0.25f);
		Vector3 startPosition = transform.position;
		// The bounce goes down by 20% of the texture height, converted to world space, and returns
		// to the start.
		Vector3 endPosition = startPosition + transform.TransformVector(Vector3.down * (float)JelatinTexture.height * 0.2f);
		Vector3[] pathPoints = new Vector3[]{ startPosition, endPosition, startPosition };
		float elapsedTime = 0;
		float duration = 0.4f;
		float easedProgress = 0;
		bool isPlaying = true;
		while (isPlaying)
		{
			// Progress is clamped to 1, so the last frame places the tile back on its end point
			// before the loop exits.
			easedProgress = GARRONIX.Easing.easeOutBack(0, 1, Mathf.Min(1, (elapsedTime += Time.deltaTime) / duration));
			iTween.PutOnPath(gameObject, pathPoints, easedProgress);
			if (elapsedTime >= duration)
			{
				isPlaying = false;
			}
			else
			{
				yield return null;
			}
		}
	}

	
	public void OnTriggerAnimationEvent(string eventName)
	{
	}
}
