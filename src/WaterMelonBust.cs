/*
 * Runs a watermelon-splitting spot with several positions. Each position is claimed through a bit
 * in used, and once a character state registers with Assign, it is held in the charas slot of the
 * same index. IsUsable claims the first free position near the character and returns a
 * RoutineParam whose points have gone through TransformPoint. Finish frees both the bit and the
 * slot, while Release only empties the slot if the same state still holds it. The stick and melon
 * helpers restore and animate the stick and swap between the whole and broken melon sprites, using
 * the stick's rest pose captured in Awake.
 */
using UnityEngine;
using System.Collections;
using ex2D;
using System.Collections.Generic;

public class WaterMelonBust : DecopartsManager{

	//================================================================
	// 定数宣言

	private const string ANIM_NAME = "WaterMelonBust_Stick";

	//================================================================
	// 公開メンバ

	//================================================================
	// 非公開メンバー
	//================================================================
	// 構造体と列挙体

	public class RoutineParam
	{
		public int characterIndex;
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public Vector3 correctPoint;
		public Vector3 incorrectPoint;
		public ActionType type;
	}

	public enum ActionType
	{
		Bust,
		Cheer,
	}

	//================================================================
	// SerializeField変数

	[SerializeField]
	public Vector3[] entryPoints;

	//	棒一覧
	[SerializeField]
	public Vector3[] actionPoints;
	//	当たり座標
	[SerializeField]
	public Vector3 correctPoint;
	//	外れ座標
	[SerializeField]
	public Vector3 incorrectPoint;
	[SerializeField]
	private ActionType[] types;

	[SerializeField]
	private GameObject stick;
	[SerializeField]
	private GameObject waterMelon;
	[SerializeField]
	private GameObject brokenWaterMelon;


	//	入力を同時に受け付けるかどうか
	[SerializeField]
	private bool simultaneousUse = true;
	//	棒をたたく間隔
	[SerializeField]
	public float waitActionInterval = 0.5f;
	//	割り終わるのを待つ最大値
	[SerializeField]
	public float maxWaitTime = 10.0f;
	//	正答率
	[SerializeField]
	public float accuracyRate = 0.5f;
	//	左右を見る時間
	[SerializeField]
	public float lookAroundTime = 3.0f;
	//	演技回数最小値
	[SerializeField]
	public int minActionCount = 20;
	//	演技回数最大値
	[SerializeField]
	public int maxActionCount = 30;
	[SerializeField]
	private Vector3 defaultStickPosition;
	[SerializeField]
	private Vector3 defaultStickRotate;
	/// <summary>
	/// White with zero alpha, used as the fully transparent end of the melon fades.
	/// </summary>
	Color defaultColor = new Color(1,1,1,0);

	private CharacterState_Decoparts_WaterMelonBust[] charas;
	/// <summary>
	/// Bit i is set while position i is claimed.
	/// </summary>
	private int used;
	private Animation stickAnimation;

	//================================================================
	// 公開プロパティ

	//================================================================
	// 公開メソッド
	public void SetStickActive( bool active )
	{
		stick.SetActive( active );
	}

	/// <summary>
	/// Coroutine: when broken is true it swaps to the broken sprite at once; otherwise it fades the
	/// whole melon in and the broken one out over 2 seconds, so at t = 1 both are at alpha 0.5,
	/// then disables the broken sprite.
	/// </summary>
	public IEnumerator SetWaterMelon( bool broken)
	{
		if( broken )
		{
			waterMelon.GetComponent<exSprite>().color = defaultColor;
			waterMelon.GetComponent<exSprite>().enabled = false;
			brokenWaterMelon.GetComponent<exSprite>().enabled = true;
			brokenWaterMelon.GetComponent<exSprite>().color = Color.white;
			yield return null;
		}
		else
		{
			waterMelon.GetComponent<exSprite>().enabled = true;
			float t=0;
			float time = 2.0f;
			while( t<time)
			{
				waterMelon.GetComponent<exSprite>().color = Color.Lerp( defaultColor, Color.white, t/time );
				brokenWaterMelon.GetComponent<exSprite>().color = Color.Lerp( Color.white, defaultColor, t/time );
				// The loop ends on the first frame where t reaches 2, so the last colors set are
				// just short of the end values, e.g. alpha 0.99 at t = 1.98.
				t+=Time.deltaTime;
				yield return null;
			}
			brokenWaterMelon.GetComponent<exSprite>().enabled = false;
		}
		yield return null;
	}

	public void ResetParam()
	{
		stick.transform.localPosition=RevisionTurn(defaultStickPosition);
		// When turned, the Euler angles are negated on every axis, mirroring the rest rotation
		// captured in Awake.
		stick.transform.localRotation = Quaternion.Euler(IsTurned()?-defaultStickRotate:defaultStickRotate);

		waterMelon.GetComponent<exSprite>().enabled = true;
		waterMelon.GetComponent<exSprite>().color = Color.white;

		brokenWaterMelon.GetComponent<exSprite>().color = defaultColor;
		brokenWaterMelon.GetComponent<exSprite>().enabled = false;
	}

	public void PlayStickAnimation()
	{
		if( IsTurned())
		{
			stickAnimation.Play( "WaterMelonBust_Stick___turn" );
		}else{
			stickAnimation.Play( ANIM_NAME );
		}
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	
	public override bool IsBusy()
	{
		return (used!=0);
	}

	
	public override bool IsAllBusy()
	{
		// Needs exactly one bit set per entry point and no others: with 2 entry points, used must
		// equal 3.
		return (used==((1<<entryPoints.Length)-1));
	}
	
	public override bool IsPlayingAnimation(){
		// Reports playing as soon as any one position is claimed.
		return IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (((1<<entryPointIndex)&used)!=0);
	}

	//================================================================
	// 非公開プロパティ

	//================================================================
	// 非公開メソッド
	public void Finish(RoutineParam param)
	{
		var characterIndex = param.characterIndex;
		// The index is masked to its low five bits before shifting, as C# does for int shift
		// counts, so bit (index mod 32) is cleared.
		used &= ~(1<<(characterIndex & 0x1F));
		charas[characterIndex] = null;
	}

	//================================================================
	// unityイベント

	protected override void Awake()
	{
		base.Awake();

		charas = new CharacterState_Decoparts_WaterMelonBust[entryPoints.Length];
		used = 0;
		stickAnimation = stick.GetComponent<Animation>();
		// The serialized defaults are overwritten with the stick's pose at load, so ResetParam
		// restores whatever pose the stick had here.
		defaultStickPosition = stick.transform.localPosition;
		defaultStickRotate = stick.transform.localEulerAngles;
	}

	public void Assign(CharacterState_Decoparts_WaterMelonBust chara,RoutineParam param)
	{
		charas[param.characterIndex]=chara;
	}

	public void Release(CharacterState_Decoparts_WaterMelonBust chara, RoutineParam param)
	{
		var characterIndex = param.characterIndex;
		// Only clears the slot when this state still owns it, so a late Release cannot evict a
		// newer occupant.
		if(charas[characterIndex]==chara){
			charas[characterIndex]=null;
		}
	}
	public CharacterState_Decoparts_WaterMelonBust GetPartner(RoutineParam param)
	{
		var characterIndex = param.characterIndex;
		// Pairs index 0 with index 1 and the reverse; the result is null while the other position
		// has no registered state.
		return charas[1-characterIndex];
	}

	protected override Param IsUsable(Character chara) {
		// RevisionTurn is applied to the character's offset here, and the raw entryPoints are
		// compared against it.
		Vector3 pos = RevisionTurn(chara.transform.localPosition  - transform.localPosition);
		
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			var mask = 1 << i;
			if ((mask & used) != 0) {
				continue;
			}
			
			if ((entryPoints[i] - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			
			// Claims the bit before building the parameters, so the same position is not offered
			// twice.
			used |= mask;
			
			var param = new RoutineParam();
			param.entryPoint = TransformPoint(entryPoints[i]);
			param.actionPoint = TransformPoint(actionPoints[i]);
			param.correctPoint = TransformPoint(correctPoint);
			param.incorrectPoint = TransformPoint(incorrectPoint);
			param.characterIndex = i;
			// types is read at the entry index, so it needs as many elements as entryPoints.
			param.type = types[i];
			return CreateParam( CharacterState.Decoparts_WaterMelonBust, param );
		}
		// Null when every position is taken or none is in range.
		return null;
	}
}
