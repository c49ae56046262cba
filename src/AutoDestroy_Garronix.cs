/*
 * Destroys its own GameObject lifetime seconds after Start runs.
 */
using UnityEngine;

public class AutoDestroy_Garronix : MonoBehaviour {

	public float lifetime = 3f;

	void Start() {
		Destroy(this.gameObject, lifetime);
	}
}
