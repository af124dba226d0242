/*
 * Moves a character through a HeartBath decoration: two Bezier jumps carry it from the entry point
 * to the stair and then to a spot above its seat, it sits for 30 seconds, rises, and jumps out to
 * the exit point before walking on. Each target is the decoration's local position plus an offset
 * from the routine parameter. The seat index and start position are kept in fields so OnFinished
 * and OnDecopartsMoving can hand the seat back to HeartBath.Finish and walk the character home.
 */
using UnityEngine;
using System.Collections;


public class CharacterState_Decoparts_HeartBath : CharacterState_DecopartsBase
{
	/// <summary>
	/// Where the character stood when the routine began; OnFinished walks back here.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;
	/// <summary>
	/// Seat index from the routine parameter, passed to HeartBath.Finish; -1 until DecopartsRoutine
	/// runs.
	/// </summary>
	private int sitIndex = -1;

	public CharacterState_Decoparts_HeartBath(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_HeartBath)
	{}

	public override void OnFinished()
	{
		this.GotoWalkLiner(this.defaultPosition, null);
		base.OnFinished();
		
		if(this.decoparts != null)
		{
			HeartBath bath = (HeartBath)this.decoparts;
			bath.Finish(this.sitIndex);
		}
	}
	
	protected override IEnumerator OnDecopartsMoving()
	{
		// Runs the base moving routine first, then clears the playing flag, restores the shadow
		// and hands the seat index back to the decoration.
		this.RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		
		this.playing = false;
		this.animeManager.SetActiveShadow(true);
		
		if(this.decoparts != null)
		{
			HeartBath bath = (HeartBath)this.decoparts;
			bath.Finish(this.sitIndex);
		}
		
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		HeartBath.RoutineParam param = (HeartBath.RoutineParam)param_;
		this.sitIndex = param.index;
		HeartBath pool = (HeartBath)this.decoparts;
		this.defaultPosition = this.GetPosition();
		Vector3 entryPosition = this.decoparts.transform.localPosition + param.entryPoint;
		Vector3 stairPosition = this.decoparts.transform.localPosition + param.stairPoint;
		// The landing target sits 0.6 above the seat, and the character rises back to this height
		// before jumping out.
		Vector3 jumpPosition = this.decoparts.transform.localPosition + param.sitPoint + new Vector3(0.0f, 0.6f, 0.0f);
		Vector3 stayPosition = this.decoparts.transform.localPosition + param.sitPoint;
		Vector3 exitPosition = this.decoparts.transform.localPosition + param.exitPoint;
		Vector3 ripplePosition = this.decoparts.transform.localPosition + param.ripplePoint;
		Vector3 ripplePosition1 = this.decoparts.transform.localPosition + param.ripplePoint1;
		GameObject rippleeffect = param.ripple;
		
		this.playing = true;
		this.animeManager.SetActiveShadow(false); 
		// Quadratic Bezier whose control point is the midpoint of the two ends lifted by twice
		// Character.JumpVector, giving an arc from entry to stair.
		Bezier2 bezier = new Bezier2(entryPosition, ((entryPosition + stairPosition) * 0.5f) + Character.JumpVector * 2.0f, stairPosition);
		// Right when the stair has the larger x, otherwise Left, combined with Front.
		Character.DIRECTION EntryDirection = ((entryPosition.x < stairPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Front;
		this.character.Direction = EntryDirection;
		this.animeManager.Play(CharaAnime.Jump1, null);
		
		while(this.animeManager.IsPlaying())
			yield return null;
		
		this.animeManager.Play(CharaAnime.Jump2, null);
		
		float time = this.animeManager.GetAnimeLength(CharaAnime.Jump2);
		float t = 0.0f;
		
		while(this.animeManager.IsPlaying())
		{
			// Progress is elapsed time over the Jump2 length, clamped so the character stays on
			// the end point if the clip runs longer; for a 0.5 s clip, 0.6 s elapsed gives 1.
			float bt = Mathf.Clamp01(t / time);
			this.SetPosition(bezier.GetPointAtTime(bt));
			t += Time.deltaTime;
			yield return null;
		}
		
		bezier = new Bezier2(stairPosition, ((stairPosition + jumpPosition) * 0.5f) + Character.JumpVector * 2.0f, jumpPosition);
		this.animeManager.Play(CharaAnime.Jump1, null);
		
		while(this.animeManager.IsPlaying())
			yield return null;
		
		this.animeManager.Play(CharaAnime.Jump2, null);
		
		time = this.animeManager.GetAnimeLength(CharaAnime.Jump2);
		t = 0.0f;
		
		while(this.animeManager.IsPlaying())
		{
			float bt = Mathf.Clamp01(t / time);
			this.SetPosition(bezier.GetPointAtTime(bt));
			t += Time.deltaTime;
			yield return null;
		}
		// After the second landing, a heart effect spawns at offset (0, 2, -1) from the character
		// and two ripple copies are parented to the decoration.
		pool.CreateHeartEffect(character.transform.localPosition + new Vector3(0, 2, -1));
		
		GameObject ripple = GameObject.Instantiate(rippleeffect);
		GameObject ripple1 = GameObject.Instantiate(rippleeffect);
		ripple.SetParent(this.decoparts.transform);
		ripple1.SetParent(this.decoparts.transform);
		ripple.transform.position = ripplePosition;
		ripple1.transform.position = ripplePosition1;
		
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple);
		
		
		this.SetPosition(jumpPosition);
		this.animeManager.Play(CharaAnime.Jump3, null);
		while(this.animeManager.IsPlaying())
			yield return null;
		
		this.playing = true;

		Character.DIRECTION SitDirection = Character.DIRECTION.Left;
		// Seat 2 faces the opposite side to the other seats: with the entry left of the landing
		// point, seat 2 faces Right and the rest face Left, all from the back.
		if(sitIndex == 2)
		{
			SitDirection = ((entryPosition.x < jumpPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Back;
		}
		else
		{
			SitDirection = ((entryPosition.x < jumpPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | Character.DIRECTION.Back;
		}
		this.character.Direction = SitDirection;
		this.animeManager.Play(CharaAnime.Sitdown, null);
		this.character.transform.position = stayPosition;
		float sitt = 0.0f;
		// The seat position is reapplied every frame until the accumulated deltaTime reaches 30
		// seconds.
		float sittime = 30.0f;
		while(sitt < sittime)
		{
			sitt += Time.deltaTime;
			this.SetPosition(stayPosition);
			yield return null;
		}
		this.animeManager.PlayLoop(CharaAnime.Sit);
		yield return null;
		if(sitIndex == 2)
		{
			this.character.Direction = ((entryPosition.x < jumpPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | Character.DIRECTION.Back;
		}
		this.SetPosition(stayPosition + new Vector3(0, 0.6f, 0));
		this.animeManager.Play(CharaAnime.Situp, null);
		yield return null;
		this.PlayAnimeAsync(CharaAnime.FarmCare);
		yield return null;
		this.playing = false;
		yield return null;
		// 退出時ジャンプのベジエ
		Bezier2 bezier_a = new Bezier2(jumpPosition, ((jumpPosition + exitPosition) * 0.5f) + Character.JumpVector * 2.0f, exitPosition);
		this.animeManager.Play(CharaAnime.Jump1,null);
		while(this.animeManager.IsPlaying())
			yield return null;
		this.animeManager.Play(CharaAnime.Jump2,null);

		// 表示時間取得
		float time_a = this.animeManager.GetAnimeLength(CharaAnime.Jump2);
		
		// 経過時間
		float t_a = 0.0f;
		while(this.animeManager.IsPlaying())
		{
			// 移動位置を設定
			float bt = Mathf.Clamp01(t_a / time_a);
			SetPosition(bezier_a.GetPointAtTime(bt));
			// 時間経過
			t_a += Time.deltaTime;
			
			// 待機
			yield return null;
		}
		// Snaps to the exact exit point, since the timed arc may stop short of bt = 1 when Jump2
		// ends.
		this.SetPosition(exitPosition);
		this.animeManager.Play(CharaAnime.Jump3,null);
		while(this.animeManager.IsPlaying())
		{
			yield return null;
		}
		yield return null;
		this.playing = false;
		if(this.decoparts != null)
		{
			HeartBath bath = (HeartBath)this.decoparts;
			bath.Finish(this.sitIndex);
		}
		this.animeManager.SetActiveShadow(true);
		
		this.GotoWalkLinerNoNormalize(exitPosition);
		yield return null;
	}
}
