/*
 * Plays the shishiodoshi sound and spawns a ripple effect, each only while this object's renderer
 * is visible. The ripple is parented here at ripplePosition, and its emitter velocity becomes (1,
 * 1, 0) when the parent ObjectManager reports HasTurned.
 */
using UnityEngine;

public class Shishiodoshi : MonoBehaviour
{
	[SerializeField]
	private	GameObject		rippleEffect;
	[SerializeField]
	private	Vector3			ripplePosition;
	private	ObjectManager	objManager;

	void Awake()
	{
		objManager = transform.parent.GetComponent<ObjectManager>();
	}

	void PlayDecopartsSE()
	{
		bool	isRender = GetComponent<Renderer>().isVisible;
		
		if(isRender)
		{
			SoundManager.GetInstance().Play(SoundManager.SE.Shishiodoshi, -1);
		}
	}

	void PlayParticle()
	{
		bool	isRender = GetComponent<Renderer>().isVisible;
		
		if(isRender)
		{
			GameObject	ripple = Instantiate(rippleEffect);

			if(objManager.HasTurned)
			{
				ripple.GetComponent<ParticleEmitter>().localVelocity = new Vector3(1f, 1f, 0f);
			}

			GameObjectExtension.SetParent(ripple, transform);
			ripple.transform.localPosition = ripplePosition;
		}
	}
}
