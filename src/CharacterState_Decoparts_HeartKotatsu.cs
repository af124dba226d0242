/*
 * Seats a character at a HeartKotatsu: it walks to the sit start point, sits down onto the seat
 * point, loops a sitting animation for a random time, stands up to the end point and heads back to
 * the entry point. Seat 0 switches the kotatsu's into-kotatsu state on at the start and off at the
 * end. When the kotatsu reports both its head-sprite flag and IsRascal, the names of the
 * character's active head and body accessories are cached so OnDecopartsMoving can reactivate
 * those children and re-enable the sprite.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class CharacterState_Decoparts_HeartKotatsu : CharacterState_DecopartsBase
{
	private const int SEATCOUNT = 4;

	private List<string> m_WearBodyList;
	private string m_CharacterWearHead = string.Empty;
	private exSprite m_CharacterSprite;

	/// <summary>
	/// Both are set at the start of DecopartsRoutine; OnFinished and OnDecopartsMoving pass the
	/// parameter back to Finish.
	/// </summary>
	private HeartKotatsu kotatsu;
	private HeartKotatsu.RoutineParam param;

	public CharacterState_Decoparts_HeartKotatsu(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_HeartKotatsu)
	{}

	public override void OnFinished()
	{
		if(this.kotatsu != null && this.param != null)
		{
			this.kotatsu.Finish(this.param);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if(this.kotatsu != null)
		{
			this.kotatsu.Finish(this.param);
		}

		if(null != this.m_CharacterSprite)
		{
			this.m_CharacterSprite.enabled = true;

			// The sprite is fetched only in the same branch that creates m_WearBodyList, so the
			// list is non-null whenever this block runs.
			if(this.character.m_AccessoryManager.CanUnset() && !string.IsNullOrEmpty(this.m_CharacterWearHead) && this.character.transform.FindChild(this.m_CharacterWearHead) != null)
			{
				this.character.transform.FindChild(this.m_CharacterWearHead).gameObject.SetActive(true);
			}

			if(this.character.m_AccessoryManager.CanUnset() && this.m_WearBodyList.Count > 0 )
			{
				foreach(string i in this.m_WearBodyList)
				{
					if(this.character.transform.FindChild(i) != null)
					{
						this.character.transform.FindChild(i).gameObject.SetActive(true);
					}
				}
			}
		}

		return base.OnDecopartsMoving();
	}

	private bool HasCharaSpriteDisableFlag()
	{
		// Both kotatsu flags must be set for the accessory caching to happen.
		return this.kotatsu.HasHeadSpriteDisableFlag && this.kotatsu.IsRascal;
	}

	private void _OnSpriteCheckCache()
	{
		if(this.HasCharaSpriteDisableFlag() && this.character.m_AccessoryManager.CanUnset())
		{
			foreach(Accessory i in this.character.m_AccessoryManager.GetAccessoryList())
			{
				// Matches by substring of the object name; only the last active HEAD match is
				// kept, while every active BODY match is appended, with "CL" stripped so the name
				// can be found as a child of the character transform.
				if(i.gameObject.activeSelf && i.gameObject.name.IndexOf("HEAD") != -1)
				{
					this.m_CharacterWearHead = System.Convert.ToString(i.gameObject.name).Replace("CL", string.Empty);
				}

				if(i.gameObject.activeSelf && i.gameObject.name.IndexOf("BODY") != -1)
				{
					this.m_WearBodyList.Add(System.Convert.ToString(i.gameObject.name).Replace("CL", string.Empty));
				}
			}
		}
	}

	private void _OnSpriteToggle(bool pVisible = false)
	{
		if(this.HasCharaSpriteDisableFlag())
		{
			if(this.character.m_AccessoryManager.CanUnset() && !string.IsNullOrEmpty(this.m_CharacterWearHead) && this.character.transform.FindChild(this.m_CharacterWearHead) != null)
			{
				this.character.transform.FindChild(this.m_CharacterWearHead).gameObject.SetActive(pVisible);
			}

			if(this.character.m_AccessoryManager.CanUnset() && this.m_WearBodyList.Count > 0)
			{
				foreach(string i in this.m_WearBodyList)
				{
					if(this.character.transform.FindChild(i) != null)
					{
						this.character.transform.FindChild(i).gameObject.SetActive(pVisible);
					}
				}
			}
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.param = (HeartKotatsu.RoutineParam)param_;
		this.kotatsu = (HeartKotatsu)this.decoparts;

		if(this.param.index == 0)
		{
			this.kotatsu.IsIntoKotatsu(true, true);
		}

		if(this.HasCharaSpriteDisableFlag())
		{
			this.m_WearBodyList = new List<string>();
			
			if(null == this.m_CharacterSprite)
			{
				this.m_CharacterSprite = this.character.GetComponent<exSprite>();
			}

			this._OnSpriteCheckCache();
		}

		this.KeepGotoNoNormalize(param.sitStartPoint);
		yield return null;

		this.SetLookDirection(param.lookPoint);
		this.PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, this.param.sitPoint, this.kotatsu.sittingTime);
		
		yield return null;

		// The kotatsu's own animation plays only once GetTotalCount reaches two or more.
		if(this.kotatsu != null && this.kotatsu.GetTotalCount() >= 2)
		{
			this.kotatsu.PlayAnim();
		}

		this.SetLookDirection(param.lookPoint);
		this.PlayLoop(CharaAnime.Sit2);
		// Unity's float Random.Range can return either bound.
		float sitTime = UnityEngine.Random.Range(this.kotatsu.minSitTime, this.kotatsu.maxSitTime);
		this.WaitForSecondWithRequestingAbort(sitTime);
		yield return null;

		this.SetLookDirection(param.lookPoint);
		this.PlayAnimeAndMoveAsync(CharaAnime.Situp2, this.param.sitEndPoint, this.kotatsu.sittingTime);

		yield return null;
		// Snapped to where it got up before the exit walk, so an interrupted stand-up still leaves
		// from a known place.
		this.SetPosition(param.sitEndPoint);
		this.GotoRunningOrWalkNoNormalizeIfAbort(this.param.entryPoint);
		if(this.param.index == 0)
		{
			this.kotatsu.IsIntoKotatsu(false, true);
		}
	}
}
