/*
 * Pools up to ten particle objects per ParticleKind and hands one out per MakeParticle call.
 * GetInstance lazily builds the manager on a GameObject kept across scene loads. AddComponent runs
 * Awake at once, so the lists exist before GetInstance returns, and Start later registers the
 * game-state handler. A pooled object goes back to the pool when it is deactivated.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ParticleEffectManager : MonoBehaviour
{
	private static ParticleEffectManager instance;
	private Dictionary<ParticleKind, List<ParticleObj_Garronix>> categoryToParticleObjList;
	
	void Awake()
	{
		// A kind with no entry here makes MakeParticle throw KeyNotFoundException.
		categoryToParticleObjList = new Dictionary<ParticleKind, List<ParticleObj_Garronix>>();
		categoryToParticleObjList.Add(ParticleKind.Value0, new List<ParticleObj_Garronix>());
		categoryToParticleObjList.Add(ParticleKind.Value1, new List<ParticleObj_Garronix>());
		categoryToParticleObjList.Add(ParticleKind.Value2, new List<ParticleObj_Garronix>());
		categoryToParticleObjList.Add(ParticleKind.Value3, new List<ParticleObj_Garronix>());
		categoryToParticleObjList.Add(ParticleKind.Value4, new List<ParticleObj_Garronix>());
		categoryToParticleObjList.Add(ParticleKind.Value5, new List<ParticleObj_Garronix>());
		categoryToParticleObjList.Add(ParticleKind.Value6, new List<ParticleObj_Garronix>());
		categoryToParticleObjList.Add(ParticleKind.Value7, new List<ParticleObj_Garronix>());
		categoryToParticleObjList.Add(ParticleKind.Value8, new List<ParticleObj_Garronix>());
		categoryToParticleObjList.Add(ParticleKind.Value9, new List<ParticleObj_Garronix>());
		categoryToParticleObjList.Add(ParticleKind.Value10, new List<ParticleObj_Garronix>());
		categoryToParticleObjList.Add(ParticleKind.Value11, new List<ParticleObj_Garronix>());
		categoryToParticleObjList.Add(ParticleKind.Value12, new List<ParticleObj_Garronix>());
	}
	
	void Start()
	{
		AddEvent();
	}
	
	public static ParticleEffectManager GetInstance()
	{
		// instance is assigned only here, so the first call creates the manager and every later
		// call returns that same component.
		if(instance == null)
		{
			GameObject managerObj = new GameObject();
			managerObj.name = "particleEffectManagerObj";
			DontDestroyOnLoad(managerObj);
			instance = managerObj.AddComponent<ParticleEffectManager>();
		}
			
		return instance;
	}
	
	public ParticleObj_Garronix MakeParticle(
		ParticleKind category
		, ParticleObj_Garronix particleObj
		, Vector3 position
		, Vector3? localScale = null
		, bool isActiveParticle = true
		, Transform parentTran = null
		, int index = 0
	)
	{
		ParticleObj_Garronix targetParticleObj = null;
		List<ParticleObj_Garronix> tempParticleObjList = categoryToParticleObjList[category];
		for(int i = 0 ; i < tempParticleObjList.Count ; i++)
		{
			// An object switched off by HideParticle is free for reuse.
			if(!tempParticleObjList[i].gameObject.activeSelf)
			{
				targetParticleObj = tempParticleObjList[i];
				targetParticleObj.gameObject.SetActive(true);
				break;
			}
		}
		
		// True means the object is pooled, either reused or newly added; false marks a one-off
		// clone.
		bool isMaxParticle = targetParticleObj != null;
		if(!isMaxParticle)
		{
			targetParticleObj = GameObject.Instantiate(particleObj) as ParticleObj_Garronix;
			// If all ten pooled objects are active, an eleventh call clones the prefab, leaves the
			// list at ten and lets the clone destroy itself after LifeTime.
			if(tempParticleObjList.Count < 10)
			{
				tempParticleObjList.Add(targetParticleObj);
				isMaxParticle = true;
			}
		}
		
		if(isActiveParticle)
			targetParticleObj.transform.parent = transform;
		else
		{
			// Without parentTran, a reused object keeps its last parent and a fresh clone has
			// none.
			if(parentTran != null)
				targetParticleObj.transform.parent = parentTran;
		}
		
		Transform targetTran = targetParticleObj.transform;
		targetTran.position = position;
		// Converts the requested size into the parent's local space: an unrotated parent scaled
		// (2,2,2) with no localScale gives localScale (0.5,0.5,0.5).
		if(targetTran.parent == null)
			targetTran.localScale = localScale ?? Vector3.one;
		else
			targetTran.localScale = targetTran.parent.InverseTransformVector(localScale ?? Vector3.one);
		
		if(isMaxParticle)
			targetParticleObj.ShowParticle();
		else
			targetParticleObj.StartDestroyParticle();
		
		return targetParticleObj;
	}
	
	// ==========================
	// event
	private void AddEvent()
	{
		// The handler is named by a string, so the compiler does not check it against the method
		// below.
		MainPanelScript.Instance.AddEventListener(
			GameStateEvent.EventName
			, this.gameObject
			, "ChangeGameStateHandlerAtParticle"
			, 100
			, false
			, this.GetType().Name
		);
	}
	
	
	private void ChangeGameStateHandlerAtParticle(GameStateEvent gameStateEvent)
	{
		// Pulls pooled Value5 objects back under the manager, undoing any parentTran set by
		// MakeParticle.
		if(gameStateEvent.State2 == GameStateEvent.GameState.Playing || gameStateEvent.State2 == GameStateEvent.GameState.Resumed)
		{
			List<ParticleObj_Garronix> tempObjList = categoryToParticleObjList[ParticleKind.Value5];
			for (int i = 0; i < tempObjList.Count; i++) {
				tempObjList[i].transform.parent = transform;
			}
		}
	}
}
