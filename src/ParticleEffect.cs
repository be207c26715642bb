using UnityEngine;

/// <summary>
/// A particle effect in the world (blood, smoke, sparks...): only shown. It may follow a
/// transform, and one with a lifetime goes back to the pool when it runs out.
/// </summary>
public class ParticleEffect : MonoBehaviour
{
	public float timeLeft = -1f;
	public Transform followTransform;

	public void SetupParticleEffect(float lifetime, Transform follow)
	{
		timeLeft = lifetime;
		followTransform = follow;
		if (GetComponent<ParticleSystem>() == null)
			gameObject.AddComponent<ParticleSystem>();
	}

	void LateUpdate()
	{
		if (followTransform != null)
			transform.position = followTransform.position;
		if (timeLeft > 0f)
		{
			timeLeft -= Time.deltaTime;
			if (timeLeft <= 0f)
			{
				followTransform = null;
				gameObject.Recycle();
			}
		}
	}
}
