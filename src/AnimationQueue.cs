/*
 * Keeps a list of objects, each with a hidden and a shown local position, and plays a LeanTween
 * local move on every entry at once. Each move is delayed only by its own entry's delay. ResetPos
 * cancels those moves, puts each object back at its hidden position and deactivates it.
 */
using UnityEngine;
using System.Collections.Generic;
public class AnimationQueue: MonoBehaviour {

	List<QueuedAnimation>animList;

	void Awake()
	{
		// Entries can only be added after Awake has created this list.
		animList = new List<QueuedAnimation>();
	}

	public void AddAnimationQueue(GameObject iObj, Vector3 iHidePos, Vector3 iShowPos, float iShowTime, float aniDelayTime, LeanTweenType easeType)
	{
		animList.Add(new QueuedAnimation(iObj,iHidePos,iShowPos,iShowTime,aniDelayTime,easeType));
	}

	public void PlayAnimation(bool aResetPos, bool bReverse = false)
	{
		QueuedAnimation anim;

		GameObject obj = null;

		for(int i = 0; i < animList.Count; ++i)
		{
			anim = animList[i];
			obj = anim.Target;

			// With bReverse, the snap goes to the shown position and the tween runs back to the
			// hidden one.
			if(aResetPos)
			{
				//原始的状态
				obj.transform.localPosition=bReverse?anim.EndPosition:anim.StartPosition;
			}

			obj.SetActive(true);
			//播放队列动画
			LeanTween.moveLocal(obj, bReverse?anim.StartPosition:anim.EndPosition, anim.Duration).setDelay(anim.Delay).setEase(anim.Ease);
		}
	}

	public void ResetPos()
	{
		GameObject obj = null;
		for(int i = 0; i < animList.Count; ++i)
		{
			QueuedAnimation anim = animList[i];
			obj = anim.Target;
			// Cancelling first stops a running tween from moving the object again after it has
			// been put back.
			LeanTween.cancel(obj);
			obj.transform.localPosition=anim.StartPosition;
			obj.SetActive(false);
		}
	}

	private struct QueuedAnimation
	{
		public GameObject Target;
		public Vector3 StartPosition;
		public Vector3 EndPosition;
		public float Duration;//动画时间
		public float Delay;//延迟时间
		public LeanTweenType Ease;
		public QueuedAnimation(GameObject iObj, Vector3 iHidePos, Vector3 iShowPos, float iShowTime, float aniDelayTime, LeanTweenType easeType)
		{
			Target=iObj;
			StartPosition=iHidePos;
			EndPosition=iShowPos;
			Duration=iShowTime;
			Delay=aniDelayTime;
			Ease=easeType;

		}
	}
}
