/*
 * Runs a frog pond decoration that nearby characters watch. IsUsable claims a slot bit in used and
 * builds a RoutineParam with turned entry, watching, exit and look points, a random watch time and
 * a weighted choice to sit or stand. With simultaneousUse off, one character takes the whole pond;
 * with it on, each entry point is its own slot. The first claim on an idle pond starts a coroutine
 * that keeps opening and closing the frog objects until Finish has cleared every bit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// アマガエル池
/// </summary>
public class FrogPond : DecopartsManager
{
	/// <summary>
	/// DecopartsAction用パラメータ
	/// </summary>
	public enum ActionType
	{
		Sit,
		Stand,
	};

	/// <summary>
	/// useFlag is the claimed slot's bit and is what Finish expects back.
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 watchingPoint;
		public Vector3 exitPoint;
		public Vector3 lookPoint;
		public ActionType actionType;
		public float watchTime;
		public int useFlag;
	}

	/// <summary>
	/// Off: any use blocks the whole pond. On: each entry point index is a separate slot.
	/// </summary>
	[SerializeField] private bool simultaneousUse;
	[SerializeField] private Vector3[]	entryPoint;
	[SerializeField] private Vector3[]	watchingPoint;
	[SerializeField] private Vector3[]  exitPoint;
	[SerializeField] private Vector3    lookPoint;

	[SerializeField] private SoundManager.SE frogSound;

	/// <summary>
	///アマガエル
	/// </summary>
	[SerializeField] private GameObject[] Frogs;

	/// <summary>
	/// Bounds passed to Random.Range for each watch time.
	/// </summary>
	[SerializeField] private float WatchMaxTime = 10.0f;
	[SerializeField] private float WatchMinTime = 30.0f;

	//座る立つの確率
	[SerializeField] private float SitRate = 50.0f;
	[SerializeField] private float StandRate = 50.0f;

	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_FrogPond;

	[SerializeField] private Renderer FrogRenderer;

	/// <summary>
	/// Bit i set means slot i is taken; the frog coroutine keeps running while any bit stays set.
	/// </summary>
	private int		used;
	private List<bool> entry = new List<bool>();

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoint );
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy()
	{
		// Example with three entry points: shared mode needs used == 7, while exclusive mode is
		// full once any bit is set.
		return ! simultaneousUse && used != 0 || simultaneousUse && used == ( 1 << entryPoint.Length ) - 1;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if ( simultaneousUse )
		{
			return ( ( 1 << entryPointIndex ) & used ) != 0;
		}
		else
		{
			return used != 0;
		}
	}
	
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}
	
	public void Finish(int useFlag)
	{
		// Frogs are closed here as soon as the last slot is freed, besides the close the coroutine
		// does when it sees the pond idle.
		used &= ~useFlag;

		if ( ! IsBusy() )
		{
			AllFrogClose();
		}
	}

	protected override void Awake()
	{
		base.Awake();

		used = 0;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// Exclusive mode turns every character away once anyone uses the pond.
		if ( ! simultaneousUse && used != 0 )
		{
			return null;
		}

		Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;

		for ( int i = 0; i < entryPoint.Length; ++i )
		{
			Vector3 entryPoint   = GetEntryPoints()[ i ];
			Vector3 watchPoint = RevisionTurn( watchingPoint[ i ] );
			Vector3 exitPoint  = RevisionTurn( this.exitPoint[ i ] );
			Vector3 look       = RevisionTurn( lookPoint );

			int		useFlag = 1 << i;

			if ( ( useFlag & used ) != 0 )
			{
				continue;
			}
				 
			Vector3 diff = entryPoint - charaPosition;
			if (diff.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// Only a claim that moves the pond from idle to busy starts the frog coroutine, so
			// later claims on a busy pond just add their bit.
			if ( ! IsBusy() )
			{
				used |= useFlag;
				StartCoroutine( _DecopartsAction() );
			}
			else
			{
				used |= useFlag;
			}

			RoutineParam param = new RoutineParam();

			param.entryPoint = entryPoint;
			param.watchingPoint = watchPoint;
			param.exitPoint = exitPoint;
			param.lookPoint = look;
			param.watchTime = Random.Range( WatchMinTime, WatchMaxTime );

			// Weights, not percentages: a roll from 0 to SitRate + StandRate at or below SitRate
			// sits, so 30 and 70 give about a 30 percent chance of sitting.
			if( Random.Range( 0.0f, SitRate + StandRate ) <= SitRate )
			{
				param.actionType = ActionType.Sit;
			}
			else
			{
				param.actionType = ActionType.Stand;
			}

			param.useFlag = useFlag;

			return CreateParam(changeState, param);
		}

		return null;
	}

	public bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}

	/// <summary>
	/// Alternates a closed phase of about 0.4 seconds with an open phase of about 0.8. In each open
	/// phase the singing frog, plus each other frog picked by a coin flip, shows open. SingMax is
	/// 1, so a new singing frog and new coin flips are drawn after every open phase.
	/// </summary>
	private	IEnumerator	_DecopartsAction()
	{
        int SingingCount = 0;

        int SingMax = 1;

		bool[] IsOpenFrog = new bool[Frogs.Length];

        // The singing frog is always open; each other frog gets an even chance from
        // Random.Range(0, 2), whose upper bound is excluded.
        int SingFrogIndex = Random.Range(0, Frogs.Length);
        for (int i = 0; i < Frogs.Length; i++)
        {
            if (i == SingFrogIndex) IsOpenFrog[i] = true;
            else IsOpenFrog[i] = (Random.Range(0, 2) == 1);
        }

        float FrogCloseTime = 0.4f;
        float FrogOpenTime  = 0.8f;
        float FrogDiffTime = 0.0f;
        bool IsOpenTime = false;
		while( IsBusy() )
		{
            if (IsOpenTime)
            {
                if (FrogDiffTime >= FrogOpenTime)
                {
                    FrogDiffTime = 0.0f;
                    // The next phase lengths are jittered: closed from 0.35 to 0.45 seconds, open
                    // from 0.75 to 0.85 seconds.
                    FrogCloseTime = Random.Range(0.35f,0.45f);
                    IsOpenTime = false;

                    for (int i = 0; i < Frogs.Length; i++)
                    {
                        FrogChangeOpen(i, false);
                    }
                    SingingCount++;
                }
            }
            else
            {
                if(FrogDiffTime >= FrogCloseTime)
                {
                    FrogDiffTime = 0.0f;
                    FrogOpenTime = Random.Range(0.75f,0.85f);
                    IsOpenTime = true;

                    for (int i = 0; i < Frogs.Length; i++)
                    {
                        if (IsOpenFrog[i])
                        {
                            if (i == SingFrogIndex)
                            {
                                //SE鳴らす
                                if (FrogRenderer != null && FrogRenderer.isVisible)
                                {
                                    // The croak plays only when FrogRenderer is assigned and some
                                    // camera currently renders it.
                                    EL_Singleton<SoundManager>.GetInstance().Play(frogSound, -1);
                                }
                            }
                            FrogChangeOpen(i, true);
                        }
                    }
                }
            }
            // Time is added after the phase check, so a phase switches on the first frame whose
            // accumulated time has reached its length.
            FrogDiffTime += Time.deltaTime;

            if (SingingCount >= SingMax)
            {
                SingingCount = 0;
                SingFrogIndex = Random.Range(0, Frogs.Length);
                for (int i = 0; i < Frogs.Length; i++)
                {
                    if (i == SingFrogIndex) IsOpenFrog[i] = true;
                    else IsOpenFrog[i] = (Random.Range(0, 2) == 1);
                }
            }
			yield return null;
		}
        // Reached once no slot bit is set; leaves every frog closed.
        AllFrogClose();
	}

    private void FrogChangeOpen(int index,bool isOpen)
    {
        // Each frog object needs children named open and close, and FindChild shows one while
        // hiding the other.
        Frogs[index].transform.FindChild("open").gameObject.SetActive(isOpen);
        Frogs[index].transform.FindChild("close").gameObject.SetActive(!isOpen);
    }

    private void AllFrogClose()
    {
        for (int i = 0; i < Frogs.Length; i++)
        {
            FrogChangeOpen(i, false);
        }
    }
}
