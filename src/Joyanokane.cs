/*
 * Hands entry points, per-entry busy checks and usability checks to a sibling QueueSystem
 * component, which Awake fetches. AcceptableFromQueue grants a turn only while the acceptable flag
 * is set and no use bit is held, and it clears the flag when it grants one. Assign then marks slot
 * 0 and returns its turned points with the bit to pass back to Finish. Finish sets the flag again
 * and clears those bits. The two sync methods play every listed Animation by its clip name.
 */
using UnityEngine;


public class Joyanokane : DecopartsManager
{
	[SerializeField] bool simultaneousUse;
	[SerializeField] public Vector3[] entryPoints;
	[SerializeField] public Vector3[] middlePoints;
	[SerializeField] public Vector3[] actionPoints;
	[SerializeField] public Animation[] animations;
	int			used;
	QueueSystem	queue;
	[SerializeField]
	CharacterState	changeState		= CharacterState.Decoparts_Joyanokane;
	bool			acceptable		= true;
	
	public override Vector3[] GetEntryPoints()
	{
		return queue.GetEntryPoints();
	}
	
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return queue.IsBusyByEntryPoint(entryPointIndex);
	}
	
	public override bool UsedQueueSystem()
	{
		return	true;
	}

	protected override Param IsUsable(Character chara)
	{
		return queue.IsUsable(chara);
	}

	public override bool AcceptableFromQueue()
	{
		// Granting a turn consumes the flag, so a second call returns false until Finish runs,
		// even before Assign has set a used bit.
		bool	f	= acceptable && !_Full();
		if( f )
		{
			acceptable	= false;
		}
		return	f;
	}
	
	public override bool IsBusy()
	{
		return false;
	}
	
	public override bool IsAllBusy()
	{
		return false;
	}
	
	public override bool IsPlayingAnimation() {
		return false;
	}

	protected override void Awake()
	{
		base.Awake();
		queue	= GetComponent<QueueSystem>();
		used	= 0;
		acceptable	= true;
	}
	
	public void Finish( int useFlag )
	{
		acceptable	= true;
		used		&= ~useFlag;
	}
	
	bool _Full()
	{
		return	used != 0;
	}
	
	public void PlayAnimationSync()
	{
		for( int i = 0; i < animations.Length; ++ i )
		{
			string	name	= animations[i].clip.name;
			if( IsTurned() )
			{
				// A turned placement plays the suffixed clip; a clip named swing becomes
				// swing___turn here and pre_swing___turn below.
				name	+= "___turn";
			}
			animations[i].Play( name );
		}
	}
	
	public void PlayPreAnimationSync()
	{
		for( int i = 0; i < animations.Length; ++ i )
		{
			string	name	= animations[i].clip.name;
			name	= "pre_"+name;
			if( IsTurned() )
			{
				name	+= "___turn";
			}
			// Stopping first makes Play restart the pre clip from its beginning even if it is
			// already running.
			animations[i].Stop( name );
			animations[i].Play( name );
		}
	}
	
	public RoutineParam Assign(Character chara)
	{
		RoutineParam	rp	= new RoutineParam();
		int				idx	= 0;
		// idx is fixed at 0, so the flag is always 1 and Finish(1) releases it.
		int				bit	= 1 << idx;
		used |= bit;
		rp.entryPoint	= RevisionTurn( middlePoints[ idx ] );
		rp.middlePoint	= RevisionTurn( middlePoints[ idx ] );
		rp.actionPoint	= RevisionTurn( actionPoints[ idx ] );
		rp.useFlag		= bit;
		return	rp;
	}
	
	public class RoutineParam
	{
		public Vector3	entryPoint;
		public Vector3	middlePoint;
		public Vector3	actionPoint;
		public int		useFlag;
	}
}
