/*
 * Pools coin sprites that fly from a start point to an end point along a curved three-point path.
 * FlyCoin takes each coin from MakeCoinEffectInstance, which reuses an idle pooled coin or clones
 * UITopPanel's CoinEffect template, and launches it with a growing random delay. Each coin's
 * coroutine hides Root during the delay, then moves, grows and spins the coin until the path ends
 * or it passes the end height, runs its callbacks, marks itself idle and deactivates. The static
 * pool and CoinSpread are set up by SetInit, called lazily on first use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class DispCoinEffect : MonoBehaviour {

	private static List<DispCoinEffect> m_CoinsList;

	/// <summary>
	/// Screen-space width of 100 local units of the top panel; it scales both offsets of the curve
	/// midpoint.
	/// </summary>
	public static float CoinSpread	= float.PositiveInfinity;

	[HideInInspector]
	public bool IsIdle = false;
	
	public Transform Root; 
	
	private Vector3[] m_MovePath;

	private Action m_OnDestroy;
	private Action m_OnComplete;
	private Action m_OnStart;
	
	public static void SetInit(){
		m_CoinsList = new List<DispCoinEffect>();
		CoinSpread = UITopPanel.Instance.transform.TransformVector(Vector3.right*100f).x;
	}
	
	/// <summary>
	/// コインエフェクトを実行する
	/// </summary>
	/// <param name="BeginPosition">Begin position.</param>
	/// <param name="EndPosition">End position.</param>
	public void FlyCoinAsReward(Vector3 BeginPosition,Vector3 EndPosition,float FlyingSec,float WaitSec,Action OnDestroy,Action OnComplete,Action OnStart) {
		this.m_OnDestroy = OnDestroy;
		this.m_OnComplete = OnComplete;
		this.m_OnStart = OnStart;

		var h = UnityEngine.Random.Range(0,5);
		var up_or_down = (EndPosition.y>BeginPosition.y)? Vector3.down : Vector3.up;
		// The midpoint shifts sideways by h*0.2*CoinSpread to a random side (Range(0,2)*2-1 is -1
		// or +1) and bulges away from the end by 1 to 1.5 CoinSpread; e.g. CoinSpread 100 and h 3
		// give a 60 unit side shift.
		var MiddlePosition = BeginPosition + Vector3.right * h * CoinSpread*0.2f * (UnityEngine.Random.Range(0,2) * 2 - 1) + up_or_down * UnityEngine.Random.Range(CoinSpread,CoinSpread*1.5f);

		m_MovePath = new Vector3[] { BeginPosition , MiddlePosition , EndPosition };

		this.gameObject.SetActive(true);
		// Stops any flight still running on a reused coin so only the new one drives it.
		this.StopAllCoroutines();
		this.StartCoroutine(ExecFlyCoinAsReward(BeginPosition,EndPosition,FlyingSec,WaitSec));
	}
	
	/// <summary>
	/// 非同期コインエフェクトを実行する
	/// </summary>
	/// <param name="BeginPosition">Begin position.</param>
	/// <param name="EndPosition">End position.</param>
	/// <returns>The fly coin.</returns>
	private IEnumerator ExecFlyCoinAsReward(Vector3 BeginPosition,Vector3 EndPosition,float FlyingSec,float WaitSec) {

		IsIdle = false;

		float nowTime = 0;
		float progress = 0;

		Root.gameObject.SetActive(false);
		yield return new WaitForSeconds(WaitSec);
		Root.gameObject.SetActive(true);

		if(null!=m_OnStart) m_OnStart();

		Vector3 baseScaleVec = transform.localScale;
		Vector3 baseScaleVecLarge = baseScaleVec * 1.6f;
		Vector3 baseScaleVecSmall = baseScaleVec * 1.1f;
		Vector3 rotateAxis = Quaternion.Euler(0,0,UnityEngine.Random.Range(0, 360f)) * Vector3.right;

		if(BeginPosition.y<EndPosition.y) {
			while(true) {
				
				// Progress reaches 1 after FlyingSec, e.g. 0.25 after 0.125 s of a 0.5 s flight;
				// scale meanwhile grows from 1.1 to 1.6 times the starting scale.
				progress = ( nowTime += Time.deltaTime ) / FlyingSec;
				iTween.PutOnPath( this.gameObject , m_MovePath , GARRONIX.Easing.easeOutBack( 0f , 1f , progress ) );
				
				this.transform.localScale = Vector3.Lerp(baseScaleVecSmall,baseScaleVecLarge,progress);
				this.transform.Rotate(rotateAxis,1000f * Time.deltaTime);
				
				// A rising coin stops as soon as it reaches the end height, even with progress
				// below 1.
				if(progress>=1 || transform.position.y>=EndPosition.y) {
					break;
				}
				else {
					yield return null;
				}
			}
		}
		else {
			
			while(true) {

				progress = ( nowTime += Time.deltaTime ) / FlyingSec;
				iTween.PutOnPath( this.gameObject , m_MovePath , GARRONIX.Easing.easeOutBack( 0f , 1f , progress ) );
				
				this.transform.localScale = Vector3.Lerp(baseScaleVecSmall,baseScaleVecLarge,progress);
				this.transform.Rotate(rotateAxis,1000f * Time.deltaTime);
				
				if(progress>=1 || transform.position.y<=EndPosition.y) {
					break;
				}
				else {
					yield return null;
				}
			}
		}

		// メソッド実行
		if(null!=m_OnDestroy) m_OnDestroy();
		// FlyCoin hands OnComplete only to the last coin launched, while every coin gets
		// OnDestroy.
		if(null!=m_OnComplete) m_OnComplete();

		IsIdle = true;
		this.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// コインを生成する
	/// </summary>
	/// <param name="BeginPosition">Begin position.</param>
	/// <param name="EndPosition">End position.</param>
	public static void FlyCoin(int FlyCoinNum,Transform CoinParentTransform,Vector3 BeginPosition,Vector3 EndPosition,float FlyingSec,Action OnDestroy = null,Action OnComplete = null,Action OnStart = null) {

		DispCoinEffect m_CoinEffect = null;
		Transform m_Transform;

		float t = 0;
		for(var i=0;i<FlyCoinNum;i++) {

			m_CoinEffect = MakeCoinEffectInstance();

			m_Transform = m_CoinEffect.transform;
			m_Transform.parent = CoinParentTransform;
			m_Transform.localScale = Vector3.one;

			m_Transform.position = BeginPosition;

			// コインエフェクトの実行(最初の数枚の待機時間を少なくする)
			m_CoinEffect.FlyCoinAsReward(BeginPosition,EndPosition,FlyingSec,t,OnDestroy,(i != FlyCoinNum-1)?null:OnComplete,OnStart);
			// Each later coin waits up to 0.1 s longer than the one before.
			t += UnityEngine.Random.Range(0,0.1f);
		}
	}

	/// <summary>
	/// コインエフェクトインスタンスを返す
	/// </summary>
	/// <returns>The coin effect instance.</returns>
	private static DispCoinEffect MakeCoinEffectInstance() {

		if(null==m_CoinsList) {
			DispCoinEffect.SetInit();
		}

		DispCoinEffect m_CoinEffect = null;
		for (var i = 0; i < m_CoinsList.Count; i++) {
			// A coin is idle after a finished flight or after being disabled.
			if (m_CoinsList[i].IsIdle) {
				m_CoinEffect = m_CoinsList[i];
				break;
			}
		}
		
		if (m_CoinEffect == null) {
			var obj = (GameObject)GameObject.Instantiate(UITopPanel.Instance.CoinEffect.gameObject);
			m_CoinEffect = obj.GetComponent<DispCoinEffect>();
			m_CoinsList.Add(m_CoinEffect);
		}
		
		return m_CoinEffect;
	}


	/// <summary>
	/// Disabling a coin mid-flight returns it to the pool and hides Root.
	/// </summary>
	void OnDisable() {
		this.IsIdle = true;
		this.Root.gameObject.SetActive(false);
	}
}
