/*
 * Animates a trail's _TintColor alpha from elapsed time: fade in, hold at full, then fade out,
 * keeping RGB at 0.5 grey. With the defaults that is 0–0.1 s in, hold until 1.1 s, and out until
 * 1.8 s.
 */
using UnityEngine;

public class TrailFade : MonoBehaviour
{
	public TrailRenderer trailRenderer;
	public float fadeInTime = 0.1f;
	public float holdTime = 1f;
	public float fadeOutTime = 0.7f;
	private float elapsed;
	private float fadeOutElapsed;
	private float alpha;
	private void Start()
	{
		trailRenderer.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 1f));
		// The clamp keeps the fade-in divisions from dividing by zero or a tiny value.
		if(fadeInTime < 0.01f)
		{
			fadeInTime = 0.01f;
		}
		alpha = elapsed / fadeInTime;
	}
	private void Update()
	{
		elapsed += Time.deltaTime;
		if(elapsed <= fadeInTime)
		{
			alpha = elapsed / fadeInTime;
			trailRenderer.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, alpha));
		}
		if(elapsed > fadeInTime && elapsed < fadeInTime + holdTime)
		{
			trailRenderer.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 1f));
		}
		// The fade-out uses its own accumulator. After this window ends no branch runs, so the
		// last alpha set remains on the material.
		if(elapsed >= fadeInTime + holdTime && elapsed < fadeInTime + holdTime + fadeOutTime)
		{
			fadeOutElapsed += Time.deltaTime;
			alpha = 1f - fadeOutElapsed / fadeOutTime;
			trailRenderer.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, alpha));
		}
	}
}
