/*
 * Lazily creates one persistent GameObject that carries this component and samples
 * Time.realtimeSinceStartup each frame, giving callers unscaled time and a per-frame delta.
 */
using UnityEngine;

public class RealTime : MonoBehaviour {
	private static RealTime instance;
	private float realTime;
	private float realDeltaTime;
	public static float LastTime {
		get {
			if (RealTime.instance == null) {
				Spawn();
			}
			return RealTime.instance.realTime;
		}
	}

	public static float DeltaTime {
		get {
			if (RealTime.instance == null) {
				Spawn();
			}
			return RealTime.instance.realDeltaTime;
		}
	}

	private static void Spawn() {
		GameObject gameObject = new GameObject("_RealTime");
		DontDestroyOnLoad(gameObject);
		RealTime.instance = gameObject.AddComponent<RealTime>();
		RealTime.instance.realTime = Time.realtimeSinceStartup;
	}

	private void Update() {
		float realtimeSinceStartup = Time.realtimeSinceStartup;
		// The delta is clamped to 0..1 seconds, so a long stall reports at most 1.
		this.realDeltaTime = Mathf.Clamp01(realtimeSinceStartup - this.realTime);
		this.realTime = realtimeSinceStartup;
	}
}
