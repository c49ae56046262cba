/*
 * Shows a capsule ball with a random jelly texture and tilt, jiggles it, layers its parts, and
 * shows or hides the case halves as it comes out or breaks.
 */
using UnityEngine;

public class GachaBall : AnimationEventListener {

	public UITexture BallTexture;
	public UISprite FrontSprite;
	public UISprite BackSprite;

	private void Awake ()
	{
		// Integer Range excludes its maximum, so the jelly index is 0–5 and the style index is
		// 0–3.
		ChangeBallProp (UnityEngine.Random.Range (0, 6), UnityEngine.Random.Range (0, 4));
		BallTexture.transform.localRotation = Quaternion.Euler (0f, 0f, UnityEngine.Random.Range (0, 360));
	}

	public void ShakeBall ()
	{
		BallTexture.transform.localRotation *= Quaternion.Euler (0f, 0f, UnityEngine.Random.Range (3f, 20f));
	}

	public void ChangeBallDepth (int depth)
	{
		FrontSprite.depth=depth;
		// With depth 10, the back is at 8, the texture at 9 and the front at 10, so the jelly sits
		// between the case halves.
		BackSprite.depth=(depth - 2);
		BallTexture.depth=(depth - 1);
	}

	public void ChangeBallProp (int jellyIndex, int styleIndex)
	{
		BallTexture.mainTexture = Resources.Load (string.Format ("Images/CollectionPanel/jelly{0}_{1}", jellyIndex, styleIndex)) as Texture;
	}

	public void StartGetOut ()
	{
		FrontSprite.gameObject.SetActive (true);
		BackSprite.gameObject.SetActive (true);
		// The angle is 2–6 times a random sign times 5, for example 3 × −1 × 5 = −15.
		BallTexture.transform.localRotation=Quaternion.EulerAngles(0f,0f,(float)(UnityEngine.Random.Range (2, 7)*(2*UnityEngine.Random.Range (0, 2)-1)*5));
	}
	public void BreakCase ()
	{
		FrontSprite.gameObject.SetActive (false);
		BackSprite.gameObject.SetActive (false);
	}
}
