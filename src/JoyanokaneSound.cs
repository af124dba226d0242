/*
 * Plays the serialized sound effect through the SoundManager singleton at 0.99 volume, doing
 * nothing when none exists.
 */
using UnityEngine;

public class JoyanokaneSound : MonoBehaviour 
{
	[SerializeField]
	public SoundManager.SE se;
	public void PlaySound()
	{
		float	volume		= 0.99f;
		SoundManager soundmanager = EL_Singleton<SoundManager>.GetInstance();
		if( soundmanager != null )
		{
			soundmanager.Play( se, volume, -1 );
		}

	}
}
