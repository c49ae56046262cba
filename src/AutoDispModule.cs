/*
 * HideDelay seconds after Start, fades this object's alpha to zero over 0.6 seconds.
 */
using UnityEngine;

public class AutoDispModule : MonoBehaviour {

	public float HideDelay=1;
    

	void Start ()
    {
		Invoke("ExecAutoHide" , HideDelay);
    }

    void ExecAutoHide()
    {
        TweenAlpha.Begin(gameObject , 0.6f , 0);
    }
}
