/*
 * On the game Start state, spawns a Hayate wind particle as a child of this object and turns on
 * its emission and Hayate component. It then moves the object along the "StartMotionPath" iTween
 * path for 2.5 s. When the move completes, OnCompleteStartEffectHandler turns both off again, and
 * hayateObj carries the spawned particle from the first handler to the second.
 */
using UnityEngine;

public class StartMotionEffect : MonoBehaviour {
  
  public ParticleObj_Garronix motionParticle;
  private Transform hayateObj;
  
  // Use this for initialization
  void Start () {
    MainPanelScript.Instance.AddEventListener(GameStateEvent.GAME_STATE_CHANGE, this.gameObject, "OnChangeGameStateHandler");
  }
  
  void OnChangeGameStateHandler(GameStateEvent p_event)
  {
    switch(p_event.State)
    {
      
    case GameStateEvent.GameState.Start:
      // 風エフェクトをだす。
      hayateObj = ParticleEffectManager.GetInstance().MakeParticle(ParticleKind.Hayate, this.motionParticle, this.transform.position, Vector3.one, true).transform;
      hayateObj.parent = this.transform;
      ParticleSystem hayate_particle = hayateObj.GetComponent<ParticleSystem>();
      hayate_particle.enableEmission = true;
      hayateObj.GetComponent<Hayate>().enabled = true;
      Vector3[] path = iTweenPath.GetPath("StartMotionPath");
      
      // Snaps the object to the path's first point so that the move starts there.
      this.transform.position = path[0];
      iTween.MoveTo(this.gameObject, iTween.Hash("path", path, "time", 2.5f, "easetype", iTween.EaseType.easeInOutSine, "oncompletetarget", this.gameObject, "oncomplete", "OnCompleteStartEffectHandler"));
      break;
    default:
      // なにもしない。
      break;
    }
  }
  
  void OnCompleteStartEffectHandler()
  {
    ParticleSystem rene_particle = hayateObj.GetComponent<ParticleSystem>();
    if (rene_particle != null) {
      rene_particle.enableEmission = false;
      hayateObj.GetComponent<Hayate>().enabled = false;
    }
  }
}
