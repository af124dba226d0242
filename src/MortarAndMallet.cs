/*
 * Lets characters work a mortar-and-mallet part in pairs. Each entry point is a slot, recorded as
 * a bit in used and, once registered, as a character state in charas at the same index. IsUsable
 * claims the first free slot near the character and returns world-space entry and action points
 * plus that slot's role. The character state can then register with Assign, find the other
 * occupant with GetPartner, and free its slot with Finish or Release. The other methods show the
 * mallet, play mochi clips and fade the deliverable sprites out.
 */
using UnityEngine;




public class MortarAndMallet : DecopartsManager
{
	public enum ActionType
	{
		Mortar,
		Mallet,
	}
	[SerializeField] public Vector3[] entryPoints;
	[SerializeField] public Vector3[] actionPoints;
	/// <summary>
	/// types[i] is the role for whoever takes entry i, so it needs at least as many items as
	/// entryPoints; actionPoints likewise.
	/// </summary>
	[SerializeField] ActionType[] types;

	CharacterState_Decoparts_MortarAndMallet[] charas;

	[SerializeField] GameObject mallet;

	private int used;

	public void SetMalletActive(bool active)
	{
		mallet.SetActive( active );
	}

	/// <summary>入口座標を取得する</summary>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}

	/// <summary>デコパーツケースを使われているか</summary>
	/// <returns>使用時true</returns>
	public override bool IsBusy()
	{
		return used != 0;
	}

	/// <summary>デコパーツが全て使われているか</summary>
	/// <returns>全て使われている</returns>
	public override bool IsAllBusy()
	{
		// True when all low entryPoints.Length bits are set; for example, 2 entries gives 3
		// (binary 11).
		return used == (1 << entryPoints.Length)-1;
	}

	/// <summary>デコパーツでAnimation中か</summary>
	/// <returns>Animation中</returns>
	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}

	/// <summary>入口座標が使われているか</summary>
	/// <returns>使用時true</returns>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// << binds tighter than &, so this reads (1 << entryPointIndex) & used.
		return (1 << entryPointIndex & used) != 0;
	}

	public class RoutineParam
	{
		public int characterIndex;
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public ActionType type;
	}
	public void Finish(RoutineParam param)
	{
		int i = param.characterIndex;
		// i&31 keeps the shift count in 0..31, the same masking C# applies to int shifts.
		used &= ~(1 << (i&31));
		// Finish frees the bit and drops the registered state, while Release only drops the state.
		charas[i] = null;
	}

	protected override void Awake()
	{
		base.Awake();
		// One slot per entry point, so entryPoints must be filled in before Awake runs.
		charas = new CharacterState_Decoparts_MortarAndMallet[ entryPoints.Length ];
		used = 0;
	}

	public void Assign( CharacterState_Decoparts_MortarAndMallet chara, RoutineParam param )
	{
		charas[ param.characterIndex ] = chara;
	}
	public void Release(CharacterState_Decoparts_MortarAndMallet chara, RoutineParam param )
	{
		int i = param.characterIndex;

		// Clears only if the caller is still the registered state, so a newer occupant of the slot
		// is left in place.
		if( charas[i] == chara )
		{
			charas[i] = null;
		}
	}
	public CharacterState_Decoparts_MortarAndMallet GetPartner( RoutineParam param )
	{
		int i = param.characterIndex;
		// Pairs index 0 with 1 and 1 with 0, so it relies on exactly two slots. It returns null
		// until the partner has called Assign.
		return charas[1-i];
	}
    [SerializeField]private bool simultaneousUse = true;

	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		// Here the character offset goes through RevisionTurn and is compared with the raw entry
		// points in all three axes.
		Vector3 pos = RevisionTurn( chara.transform.localPosition - transform.localPosition );
		
		for( int i = 0; i < entryPoints.Length; ++i )
		{
			int bit = (1 << i);
			if( (used & bit) != 0 )
			{
				continue;
			}
			
			if( (entryPoints[i] - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				continue;
			}

			// Marked before returning, so the next caller sees this slot as taken.
			used |= bit;


			var param = new RoutineParam();
			param.entryPoint = TransformPoint( entryPoints[i] );
			param.actionPoint = TransformPoint( actionPoints[i] );
			param.characterIndex = i;
			param.type = types[ i ];
			return CreateParam( CharacterState.Decoparts_MortarAndMallet, param );
		}

		return null;
	}
	[SerializeField] public float waitActionInterval = 0.5f;
	[SerializeField] public float maxWaitTime = 10f;
	[SerializeField] public int minActionCount = 20;
	[SerializeField] public int maxActionCount = 30;

	[SerializeField] private System.Collections.Generic.List<exSprite> deliverables;

	public void PlayAnimeMochiReset()
	{
		if (deliverables == null)
			return;
		// One coroutine per sprite, so all of them fade at the same time.
		deliverables.ForEach(s => StartCoroutine(_PlayAnimeMochiReset(s)));
	}
	
	[SerializeField] private float clearDeliverablesSec = 0.2f;

	System.Collections.IEnumerator _PlayAnimeMochiReset(exSprite sprite)
	{
		this.GetComponent<Animation>().Stop();
		
		Color nowColor = sprite.color;
		Color toColor = new Color (1, 1, 1, 0);

		float nowSec = 0;
		float endSec = clearDeliverablesSec;

		// With the default 0.2 s at 60 fps this runs about 12 frames; if clearDeliverablesSec is 0
		// or less the loop is skipped.
		while (nowSec < endSec)
		{
			nowSec += Time.deltaTime;
			sprite.color = Color.Lerp(nowColor, toColor, nowSec/endSec);
			yield return null;
		}

		// Ends exactly on transparent white; Color.Lerp clamps the last factor even if nowSec
		// overshoots endSec.
		sprite.color = toColor;
	}
	
	public void PlayAnimeMochi0()
	{
		string animeName = "MortAndMallet2_Mochi_Set0";
		// Plays only if the clip exists. Stop comes first so the clip restarts from its beginning;
		// the same holds for the two methods below.
		if(this.GetComponent<Animation>().GetClip(animeName) != null) {
			this.GetComponent<Animation>().Stop();
			this.GetComponent<Animation>().Play(animeName);
		}
	}
	public void PlayAnimeMochi1()
	{
		string animeName = "MortAndMallet2_Mochi_Set1";
		if(this.GetComponent<Animation>().GetClip(animeName) != null) {
			this.GetComponent<Animation>().Stop();
			this.GetComponent<Animation>().Play(animeName);
		}
	}
	public void PlayAnimeMochi2()
	{
		string animeName = "MortAndMallet2_Mochi_Set2";
		if(this.GetComponent<Animation>().GetClip(animeName) != null) {
			this.GetComponent<Animation>().Stop();
			this.GetComponent<Animation>().Play(animeName);
		}
	}
}
