/*
 * Exposes four participant labels for the inspector; its empty Start sets nothing.
 */
using UnityEngine;

public class VSIngameParticipantUI : MonoBehaviour {


	public UILabel ParticipantLabel1;
	public UILabel ParticipantLabel2;
	public UILabel ParticipantLabel3;
	public UILabel ParticipantLabel4;
	public void Start () {
	
	}

}
