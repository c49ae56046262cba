/*
 * Times a particle object's life: ShowParticle hides it after LifeTime seconds so the pool can
 * reuse it, while StartDestroyParticle destroys it after LifeTime instead.
 */
using UnityEngine;

public class ParticleObj_Garronix : MonoBehaviour
{
	public float LifeTime = 3.0f;
	
	public void ShowParticle()
	{
		gameObject.SetActive(true);
		CancelInvoke();
		Invoke("HideParticle", LifeTime);
	}
	
	public void StartDestroyParticle()
	{
		gameObject.SetActive(true);
		Invoke("DestroyParticle", LifeTime);
	}
	
	public void HideParticle()
	{
		CancelInvoke("HideParticle");
		gameObject.SetActive(false);
	}
	
	private void DestroyParticle()
	{
		Destroy(gameObject);
	}
}
