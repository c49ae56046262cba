/*
 * A pooled jewel effect that flies from where a block broke toward a UI target and notifies the
 * top panel when it gets there. DispEffect resets the object and starts a 0.4 s Launch tween.
 * StartFunc then loads the star texture and turns on the particles and indicator. UpdateFunc
 * drifts the jewel along _emanatedPos. CompleteFunc switches to Homing and starts a second tween
 * from the current position to _targetPos. When that tween ends, emission stops and MaintainTrace
 * hides the object 3 s later. OnlyDispEffect is a shorter path that shows the object in place with
 * its collider off and hides it after hideTime.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;   

public class JewelModelObj : MonoBehaviour {
		/// <summary>
		/// True while the object is hidden. Both display methods clear it, and OnlyHideEffect,
		/// MaintainTrace and ResetJewelModel set it again.
		/// </summary>
		private bool _isIDLE = false;
		public bool IsHidden
		{
		get { return _isIDLE; }
		}

		public ParticleSystem EffectParticles;

		public Material TintMaterial;
		public Material SecondaryMaterial;
	    public GameObject PickupIndicator;

		/// <summary>
		/// Lets only the first trigger contact with a JewelModelUITopObj count for each flight.
		/// DispEffect resets it.
		/// </summary>
		private bool _hitCheck = false;
		/// <summary>
		/// True only for the last jewel of a batch. For example, with totalI 5 and currentCount 4
		/// it is true, and it is passed on to AddJewelObj.
		/// </summary>
		private bool _totalJewelCrash = false;

		private int idxJewel;
		private int TotalJewelCount;

		private Vector3 _startPos;
		private Vector3 _targetPos;

		/// <summary>
		/// Set in Awake from the object's up vector times -150. It is the offset the Launch phase
		/// reaches at t = 1.
		/// </summary>
		private Vector3 _emanatedPos;

		private Material _curMat;

		private MotionPhase CurrentState;

		private void Awake()
		{
			_isIDLE = true;
			_emanatedPos = transform.up * -150f;
			gameObject.SetActive (false);
		}

		/// <summary>
		/// Captured once, on the first display, as 0.8 of the prefab scale. Later displays scale
		/// from it, so a prefab scale of 1 gives 0.8, shown at 1.04 in OnlyDispEffect or 1.6 in
		/// DispEffect.
		/// </summary>
		private Vector3 oriSCALE = Vector3.zero;

		public void OnlyDispEffect(Vector3 startPos, Block block, float hideTime)
		{
			gameObject.SetActive (true);
			ParticleEmmitControl (false);
			_isIDLE = false;
			transform.localPosition = startPos;
			transform.localRotation = Quaternion.identity;

			if (oriSCALE == Vector3.zero)
			{
				oriSCALE = this.transform.localScale * 0.8f;
			}
			transform.localScale = oriSCALE * 1.3f;

			// Clears tweens and coroutines left from an earlier use of this object so they cannot
			// keep moving it.
			LeanTween.cancel (gameObject);
			StopAllCoroutines ();

			_curMat = TintMaterial;
			_curMat.SetColor ("_MainTint", BlockManager.Instance.CombineColors[block.Info.i_type]);
			GetComponent<Collider> ().enabled = false;

			// ResetJewelModel's CancelInvoke drops this pending hide.
			Invoke ("OnlyHideEffect", hideTime);
		}

		public void OnlyHideEffect()
		{
			_isIDLE = true;
			EffectParticles.transform.localPosition = Vector3.zero;
			gameObject.SetActive (false);
		}


		public void DispEffect(Vector3 startPos, Vector3 targetPos, int curidx, int totalI,int currentCount)
		{
			gameObject.SetActive (true);
			ParticleEmmitControl (false);
			_isIDLE = false;

			_hitCheck = false;

			this.idxJewel = curidx;
			_totalJewelCrash = currentCount.Equals(totalI-1);

			transform.localPosition = startPos;
			transform.localRotation = Quaternion.identity;

			_startPos = startPos;

			if (oriSCALE == Vector3.zero)
			{
				oriSCALE = this.transform.localScale * 0.8f;
			}
			transform.localScale = oriSCALE * 2.0f;

			LeanTween.cancel (gameObject);
			StopAllCoroutines ();

			// The collider must be on for OnTriggerEnter to register the hit. The display-only
			// path turns it off.
			GetComponent<Collider> ().enabled = true;

			CurrentState = MotionPhase.Launch;

			float tweenT =0.4f;

			this._targetPos = targetPos;
			this.TotalJewelCount = totalI;

			// Tween t runs from 0 to 1 with easeOutBack. Because CurrentState is Launch, its
			// completion makes CompleteFunc start the Homing leg.
			LeanTween.value (gameObject, 0, 1, tweenT)
				.setEase (LeanTweenType.easeOutBack)
				.setOnStart (StartFunc)
				.setOnUpdate (UpdateFunc)
				.setOnComplete (CompleteFunc);
		}

		private enum MotionPhase
		{
			Launch = 0,
			Homing = 1
		}

		/// <summary>
		/// Moves with a random sideways and upward velocity. The sideways part shrinks 1% per
		/// frame, while the downward pull grows by 500 per second until its squared length reaches
		/// 500². After a random 1.5 to 2 s it sets Homing and calls CompleteFunc, which stops
		/// emission and schedules MaintainTrace.
		/// </summary>
		private IEnumerator PopDiamond()
		{
			Vector3 randomXpos = Vector3.right * UnityEngine.Random.Range(-300f, 300f);
			Vector3 randomYpos = Vector3.up * UnityEngine.Random.Range(200f, 250f);
			Vector3 DownYPos = Vector3.down * 50f;
			float limitDown = (Vector3.down * 500).sqrMagnitude;
			float time = UnityEngine.Random.Range(1.5f,2f);
			float pivotTime = Time.time;
			
			Vector3 spinVector = Quaternion.Euler(UnityEngine.Random.Range(1,7)*60, UnityEngine.Random.Range(1,7)*60, 0).eulerAngles;

			while (true) {
				transform.localPosition += (randomXpos + randomYpos) * Time.deltaTime * 2;
				transform.localScale = Vector3.Lerp(transform.localScale, oriSCALE, Time.deltaTime);
				transform.Rotate(spinVector * Time.deltaTime * 3);

				randomXpos *= 0.99f;
				randomYpos += DownYPos * Time.deltaTime * 3;
				if(DownYPos.sqrMagnitude < limitDown)
				{
					DownYPos += Vector3.down * 500  * Time.deltaTime;
				}

				if(Time.time > pivotTime + time)
				{
					break;
				}

				yield return new WaitForEndOfFrame();
			}
			CurrentState = MotionPhase.Homing;
			CompleteFunc();
		}

		void OnTriggerEnter(Collider other)
		{

			if (!_hitCheck)
			{
				var topObj = other.gameObject.GetComponent<JewelModelUITopObj> ();

				if(topObj != null)
				{
					_hitCheck = true;

					// Normalized direction from the flight's start position to the top object, in
					// local coordinates. GetJewel pushes the icon along it.
					Vector3 fromEFFECTtoTopobj = (topObj.gameObject.transform.localPosition - _startPos).normalized;
				
					topObj.GetJewel (fromEFFECTtoTopobj);
				
	            	UITopPanel.Instance.AddJewelObj(TotalJewelCount, true,_totalJewelCrash);
		            PickupIndicator.SetActive(false);
				}
			}
		}

		private void MaintainTrace()
		{
			_isIDLE = true;
			LeanTween.cancel (gameObject);
			gameObject.SetActive (false);
		}


		/// <summary>
		/// Switches the legacy emission flag and the Hayate component on the particle transform
		/// together.
		/// </summary>
		private void ParticleEmmitControl(bool isactive)
		{
			EffectParticles.enableEmission = isactive;
			EffectParticles.transform.GetComponent<Hayate>().enabled = isactive;
		}

		/// <summary>
		/// CancelInvoke also drops any pending OnlyHideEffect or MaintainTrace call, so neither
		/// fires after the reset.
		/// </summary>
		public void ResetJewelModel()
		{
			_isIDLE = true;
			EffectParticles.transform.localPosition = Vector3.zero;

			ParticleEmmitControl (false);

			LeanTween.cancel (gameObject);
			CancelInvoke ();
			gameObject.SetActive (false);
		}

		private void StartFunc() 
		{
			// The path is built from idxJewel, so index 3 loads "star3". If that resource is
			// missing, the as-cast yields null.
			EffectParticles.GetComponent<Renderer>().material.SetTexture("_MainTex", Resources.Load("Images/Effects/FollowJewelEffectImg/star" + idxJewel) as Texture);

			ParticleEmmitControl (true);
				
			PickupIndicator.SetActive (true);
		}

		private void UpdateFunc(float t) 
		{
			switch(CurrentState)
			{
			case MotionPhase.Launch :
			{
				// Each frame the jewel covers deltaTime × 4 of the remaining gap to a point along
				// _emanatedPos scaled by t. At 60 fps that is about 6.7% per frame.
				Vector3 randomNearPos = _startPos + _emanatedPos * t;
				transform.localPosition = Vector3.Lerp(transform.localPosition, randomNearPos, Time.deltaTime * 4);
				break;
			}
			
			case MotionPhase.Homing :
			{
				// Homing remaps t with easeOutBack and also uses it as the lerp factor, so the
				// jewel closes in on the target more and more tightly as t nears 1.
				t = GARRONIX.Easing.easeOutBack (0f, 1f, t);
				Vector3 targetPosition = _startPos + (_targetPos - _startPos) * t;
				transform.localPosition = Vector3.Lerp (transform.localPosition, targetPosition, t );
				transform.localScale = Vector3.Lerp(transform.localScale, oriSCALE,  GARRONIX.Easing.easeInBack(0f, 1f, t));

				// Once a hit has registered and eased t passes 0.98, the tween is cancelled so
				// CompleteFunc runs the Homing ending only once, from here.
				if(_hitCheck == true && t > 0.98f){
					LeanTween.cancel (gameObject);
					CompleteFunc ();
				}
				break;
			}
					
			}
		}

		private void CompleteFunc() 
		{
			switch(CurrentState)
			{
			
			case MotionPhase.Launch :
			{
				CurrentState = MotionPhase.Homing;
				// The Homing leg starts where the Launch leg ended, not at the original spawn
				// point.
				_startPos = transform.localPosition;
				
				// The duration is derived from the distance still left to the target.
				float moveTime =  GARRONIX.Easing.ReturenEquation(100, 0.7f, 1280, 2.0f, Vector3.Distance(_startPos, _targetPos) );
				
				LeanTween.value(gameObject, 0, 1, moveTime)
					.setEase (LeanTweenType.linear)
						.setOnUpdate(UpdateFunc)
						.setOnComplete(CompleteFunc);

				break;
			}
					
			case MotionPhase.Homing :
			{
				ParticleEmmitControl(false);
				// Emission stops now, and the object is deactivated and marked hidden 3 s later.
				Invoke("MaintainTrace", 3f);
				break;
			}
					
			}
		}
}
