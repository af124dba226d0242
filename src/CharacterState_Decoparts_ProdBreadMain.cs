/*
 * Gives a character a balloon ride on the bread decoration. If the balloon animation is idle, the
 * character walks to the jump point, assigns itself and waits for a partner. It then jumps onto
 * the ride point, starts the animation and tracks the balloon's height each frame until the
 * animation ends. Finally it jumps down, resets the lid and walks back to the entry. If the
 * animation is already playing, the character reacts heartbroken and leaves. Release and Finish
 * run both in OnFinished and when the decoration is moved.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ProdBreadMain : CharacterState_DecopartsBase
{
	private ProdBreadMain bal;

	private ProdBreadMain.RoutineParam param;

	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_ProdBreadMain(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ProdBreadMain)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (bal != null && param != null)
		{
			bal.Release(this, param);
			bal.Finish(param);
		}
	}

	private CharacterState_Decoparts_ProdBreadMain _GetPartner()
	{
		return bal.GetPartner(param);
	}

	/// <summary>
	/// Uses the same wait rules as the other paired decorations: it stops on a partner, an abort
	/// request or maxWaitTime running out, and calls a free cat over when none is heading here.
	/// </summary>
	private IEnumerator _Wait()
	{
		animeManager.PlayLoop(CharaAnime.Wait);
		float actionTimer = 0f;
		float limit = bal.maxWaitTime;
		while (_GetPartner() == null && !RequestingAbort() && limit > 0f)
		{
			float dt = Time.deltaTime;
			actionTimer -= dt;
			limit -= dt;
			if (actionTimer < 0f)
			{
				if (actionTimer < 0f)
				{
					if (decoparts.GetGotoDecopartsChara() == 0)
					{
						character.GotoFreeCatToDecoparts(objManager, far: false, 1);
					}
					else
					{
						limit += actionTimer * 0.5f;
					}
					Character.DIRECTION beforeDirection = character.Direction;
					character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
					character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
					actionTimer = bal.waitActionInterval;
					if (character.Direction != beforeDirection)
					{
						animeManager.UpdateImage();
					}
				}
			}
			yield return null;
		}
		if (_GetPartner() == null)
		{
			PlayAnimeAsync(CharaAnime.Heartbroken, 3);
			yield return null;
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		param = (ProdBreadMain.RoutineParam)param_;
		bal = (ProdBreadMain)decoparts;
		playing = true;
		defaultPosition = GetPosition();
		Animation balloonAnimation = param.balloonAnimation;
		Transform balloonObjects = param.balloonObjects;
		// The ride starts only when no balloon animation is running and no abort is pending.
		// Otherwise the else branch sends the character away.
		if (!balloonAnimation.IsPlaying("BreadBalloonAnimation") && !RequestingAbort())
		{
			KeepGotoNoNormalize(param.jumpPoint);
			yield return null;
			bal.Assign(this, param);
			RunAsyncAndBlockedResume(_Wait());
			yield return null;
			// Only an abort request stops the ride, so a wait that timed out without a partner
			// still goes on to the balloon.
			if (!RequestingAbort())
			{
				character.SetFront();
				SetLookDirection(decoparts.GetCenter());
				PlayJumpMotionAsync(param.ridePoint);
				yield return null;
				SetPosition(param.ridePoint);
				PlayLoop(CharaAnime.Wait);
				balloonAnimation.Play("BreadBalloonAnimation");
				Vector3 charadefaultPosition = GetPosition();
				float actionTimer = 0f;
				float gladTimer = 10f;
				// Range(0, 100) gives 0 to 99, so values 71 to 99 enable one glad reaction: a 29%
				// chance.
				bool gladFlag = UnityEngine.Random.Range(0, 100) > 70;
				exSprite balSprite = bal.GetComponent<exSprite>();
				while (balloonAnimation.IsPlaying("BreadBalloonAnimation"))
				{
					// Height follows the balloon plus charaOffset, clamped between the ride height
					// and the balloon height plus 3. Example: ride y 2, balloon y 5 and offset 1
					// give 6, which lies within [2, 8].
					Vector3 newPosition = new Vector3(charadefaultPosition.x, Mathf.Clamp(balloonObjects.position.y + param.charaOffset, charadefaultPosition.y, balloonObjects.position.y + 3f), charadefaultPosition.z);
					if (balSprite != null)
					{
						// The decoration's sprite offset tracks the balloon's local height plus 1
						// each frame.
						balSprite.offset = new Vector2(0f, balloonObjects.localPosition.y + 1f);
					}
					SetPosition(newPosition);
					float dt = Time.deltaTime;
					actionTimer -= dt;
					gladTimer -= dt;
					if (actionTimer < 0f)
					{
						Character.DIRECTION beforeDirection = character.Direction;
						character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
						character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
						actionTimer = bal.waitActionInterval + 1f;
						if (character.Direction != beforeDirection)
						{
							animeManager.UpdateImage();
						}
					}
					// The glad reaction fires at most once, after 10 seconds of riding, and the
					// Wait loop then resumes.
					if (gladFlag && gladTimer < 0f)
					{
						PlayAnimeAsync(CharaAnime.GladMute, 5);
						gladFlag = false;
						yield return null;
						PlayLoop(CharaAnime.Wait);
					}
					yield return null;
				}
				SetLookDirection(param.jumpPoint);
				character.SetBack();
				PlayJumpMotionAsync(param.jumpPoint);
				yield return null;
			}
			playing = false;
			if (bal != null)
			{
				bal.LidSetDefault();
			}
			GotoWalkLinerNoNormalize(param.entryPoint);
			yield return null;
		}
		else
		{
			playing = false;
			PlayAnimeAsync(CharaAnime.Heartbroken, 3);
			yield return null;
			GotoWalkLinerNoNormalize(param.entryPoint);
			yield return null;
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// The base moving routine runs before the state gives up its slot and resets the lid.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		playing = false;
		if (bal != null)
		{
			bal.Release(this, param);
			bal.Finish(param);
			bal.LidSetDefault();
		}
		yield return null;
	}
}
