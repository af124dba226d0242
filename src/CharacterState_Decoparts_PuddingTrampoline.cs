/*
 * Runs a character through a pudding trampoline session: a Bezier jump onto jumpPosition above the
 * part, 4 to 9 simulated bounces, then a Bezier jump out to a randomly picked entry point and a
 * glad animation unless an abort is requested. DecopartsRoutine fills the shared fields that every
 * helper reads (trampoline, shadow, charaTransform, jumpPosition, shadowLocalPosition), so it has
 * to run before them. While bouncing, the part's childObject is squashed through its localScale,
 * and the shadow is offset opposite to the character.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_PuddingTrampoline : CharacterState_DecopartsBase {


	//----------------------------------------------------------------------
	// Public:

	public CharacterState_Decoparts_PuddingTrampoline(Character chara ,CharacterAnimeManager anime ,object param ,bool resume) : base(chara ,anime ,CharacterState.Decoparts_PuddingTrampoline)
	{
	}


	// 破棄時処理
   	public override void OnFinished()
	{
		base.OnFinished();
		if(decoparts != null) {
			((PuddingTrampoline)decoparts).childObject.transform.localScale = Vector3.one;
			((PuddingTrampoline)decoparts).Finish();
		}
	}

	//----------------------------------------------------------------------
	// override methods:

	protected override IEnumerator OnDecopartsMoving()
	{
		// beginPosition is the spot captured when the routine started, so moving the part puts the
		// character back there and undoes any squash and shadow offset.
		SetPosition(beginPosition);
		if(decoparts != null && trampoline != null) {
			trampoline.childObject.transform.localScale = Vector3.one;
		}

		if(shadow!=null) {
			shadow.localPosition = shadowLocalPosition;
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_ ,bool resumed)
	{
		routineParam = (PuddingTrampoline.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;

		beginPosition = GetPosition();
		trampoline = (PuddingTrampoline)decoparts;

		charaTransform = character.transform;

		// The character must have a child named Shadow, because its local position is read a few
		// lines below.
		shadow = character.transform.Find("Shadow");

		jumpPosition = basePosition + routineParam.jumpPosition;
		shadowLocalPosition = shadow.localPosition;

		RunAsyncAndBlockedResume(_FirstJump());
		yield return null;

		basePositon = GetPosition();

		positionY = 0;
		velocity = 0;

		character.SetFront();

		playing = true;
		trampoline.Jumping = true;

		// Random.Range with ints excludes the maximum, so 4 to 9 bounces run, and fewer if an
		// abort is requested.
		for (int jumpCount = UnityEngine.Random.Range(4, 10); jumpCount > 0 && !RequestingAbort(); --jumpCount)
		{
			RunAsyncAndBlockedResume (_Jump ());
			yield return null;
		}

		playing = false;
		decoparts.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		RunAsyncAndBlockedResume(_LastJump(
			basePosition + routineParam.entryPoint[UnityEngine.Random.Range(0, routineParam.entryPoint.Length)]));
		yield return null;
		trampoline.Jumping = false;
		// The static Used flag is set after a session only when FriendIslandController.In()
		// returns false.
		if(FriendIslandController.In() == false) {
			Used = true;
		}

		if(!RequestingAbort()) {
			GladAndQuit();
			yield return null;
		}
	}

	/// <summary>
	/// One call plays one bounce over the shared positionY and velocity. Above rest height,
	/// velocity changes by param1. At or below rest while not rising, it changes by param1 plus
	/// positionY times param2. At or below rest while rising, it changes by param3. quit1 marks
	/// that the character was airborne and quit2 that it has since pushed off. The call ends on the
	/// first airborne substep after the push, leaving positionY above zero for the next call to
	/// continue from.
	/// </summary>
	protected IEnumerator _Jump()
	{
		bool quit1 = false;
		bool quit2 = false;

		// 値にプラスマイナス 1割の誤差
		float param2 = trampoline.param2 * UnityEngine.Random.Range(0.9f,1.1f);
		float param3 = trampoline.param3 * UnityEngine.Random.Range(0.9f,1.1f);
		float dt = Time.deltaTime;

		while (true)
		{
			// 実機で挙動が変わるので値を細かく分けて計算する
			int partition = 16;
			// Each frame advances 16 substeps of dt/16, where dt is the delta of the bounce's
			// first frame.
			float DtPartition = dt / partition;
			for (int i = 0; i < partition; i++)
			{
				if (positionY > 0)
				{
					// 上昇中
					velocity += trampoline.param1 * DtPartition;
					quit1 = true;
					if (quit2)
						yield break;
				}
				else if (velocity <= 0)
				{
					// 下降中
					velocity += (trampoline.param1 + positionY * param2) * DtPartition;
				}
				else
				{
					// 接地中
					velocity += param3 * DtPartition;
					if (quit1)
						quit2 = true;
				}
				positionY += velocity * DtPartition;
			}

			Vector3 jump = Character.JumpVector;
			if (positionY > 0)
			{
				trampoline.childObject.transform.localScale = Vector3.one;
			}
			else
			{
				// 押される長さの割合を算出
				float r = Mathf.Min(positionY / trampoline.param4, trampoline.param5);
				// r is positionY divided by param4, capped above by param5. The y scale is 1 - r
				// and the x scale is 1 - r*param6, so r = 0.2 with param6 = 0.5 gives (0.9, 0.8,
				// 1).
				trampoline.childObject.transform.localScale = new Vector3(1 - (r * trampoline.param6), 1 - r, 1);
				jump.z = 0;
			}
			Vector3 pos = jump * positionY;
			SetPosition(pos + basePositon);
			// The shadow is a child of the character, so subtracting the offset from its local
			// position keeps it where it was in the world.
			shadow.localPosition = shadowLocalPosition - pos;

			yield return null;
		}
	}

	void _ResetShadowParam (Vector3 target)
	{
		shadowBeginPositon = character.transform.position + shadowLocalPosition;
		shadowEndPosition = character.transform.position + (target - charaTransform.localPosition) + shadowLocalPosition;
		
	}
	
	void _ShadowLeap (float a)
	{
		shadow.position = Vector3.Lerp (shadowBeginPositon, shadowEndPosition, a);
	}
	
	IEnumerator _FirstJump ()
	{
		Vector3 fromPosition = charaTransform.localPosition;
		character.Direction = character.GetDirectionByVector (_GetCenter () - fromPosition);
		
		animeManager.PlayLoop(CharaAnime.Jump1, true);
		yield return null;
		
		RunAsyncAndBlockedResume(_Jump(fromPosition, jumpPosition));
		yield return null;
	}

	Vector3 _GetCenter ()
	{
		return decoparts.transform.localPosition + Vector3.up * 1;
	}
	
	IEnumerator _LastJump (Vector3 target)
	{
		character.Direction = character.GetDirectionByVector (target - _GetCenter ());


		RunAsyncAndBlockedResume(_Jump(jumpPosition, target));
		yield return null;
		animeManager.PlayLoop(CharaAnime.Jump3, true);
		yield return null;
	}
	
	IEnumerator _Jump (Vector3 from, Vector3 target)
	{
		_ResetShadowParam (target);
		
		animeManager.PlayLoop(CharaAnime.Jump2, false);
		
		float time = animeManager.GetAnimeLength (CharaAnime.Jump2);
		
		// The path is a quadratic Bezier whose control point is the midpoint raised by JumpVector
		// times JumpHeight. It is timed to the Jump2 animation length, and the shadow moves
		// linearly along the same fraction.
		Bezier2 bezier = new Bezier2 (from, (from + target) * 0.5f + Character.JumpVector * character.JumpHeight, target);
		
		for (float t = 0; t <= time; t += Time.deltaTime)
		{
			float a = Mathf.Clamp01 (t / time);
			
			charaTransform.localPosition = bezier.GetPointAtTime (a);
			shadow.position = Vector3.Lerp (shadowBeginPositon, shadowEndPosition, a);
			
			yield return null;
		}

		shadow.localPosition = shadowLocalPosition;
		charaTransform.localPosition = target;
	}

	private PuddingTrampoline.RoutineParam routineParam;

	// 影位置を取得するため
	private Transform charaTransform;
	private Transform shadow;
	private Vector3 shadowLocalPosition;
	private Vector3 shadowBeginPositon;
	private Vector3 shadowEndPosition;
	
	//跳ね台設定用
	private PuddingTrampoline trampoline;

	private Vector3 jumpPosition = Vector3.zero;
	private Vector3 beginPosition = Vector3.zero;

	 public static bool Used = false;

	 float velocity = 0;
	 float positionY = 0;
	 Vector3 basePositon = Vector3.zero;
}
