/*
 * Drives a character's sprite animation: it picks the clip for each animation from its registered
 * names and facing, plays it, and decides when the animation repeats, loops or ends. Play requests
 * reset the completion callback, the per-frame callbacks and the left/right flip, then start the
 * body clip together with its tool and option animations. Update runs direction changes, the
 * repeat/loop logic and tool-time syncing, then fires sounds and effects when the frame index
 * changes. Static tables filled by the _Register methods map each animation to clip names, tool
 * parts and option parts. Instance tables record which option objects are active and which tool
 * animations are playing, so stopping or flipping reaches every attached part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public partial class CharacterAnimeManager : MonoBehaviour
{


#region	COMMON

//===================================================================
// COMMON
//===================================================================
public bool IsPlaying()
{
	return spriteAnime.IsPlaying();
}

public static bool IsWalkAnime(CharaAnime anime)
{
	// Walk and EyeWalk are interchangeable variants, because _Play may swap one for the other at
	// random.
	return anime == CharaAnime.Walk || anime == CharaAnime.EyeWalk;//歩くアニメかどうか
}


public bool Play(CharaAnime anime, System.Action completed=null, bool force=false)
{
	return _Play(anime, 1, completed, null, force);
}

public bool PlayWithCallbacks(
	CharaAnime anime, System.Action completed = null,
	CALLBACK_INFO[] callbacks = null,
	bool force = false
)
{
	return _Play(anime, 1, completed, callbacks, force);
}

public bool PlayLoop(CharaAnime anime, bool force=false)
{
	return _Play(anime, -1, null, null, force);
}

public bool Play(CharaAnime anime, int repeat, System.Action completed=null, bool force=false)
{
	return _Play(anime, repeat, completed, null, force);
}

/// <summary>
/// Walk and EyeWalk count as the same animation, so a Walk request while EyeWalk plays does not
/// restart the walk cycle.
/// </summary>
bool _IsSameAnime(CharaAnime a, CharaAnime b)//同じアニメかどうか
{
	return a == b ||
		(a == CharaAnime.Walk && b == CharaAnime.EyeWalk) ||
		(b == CharaAnime.Walk && a == CharaAnime.EyeWalk);
}

public float GetAnimeLength(CharaAnime anime)//アニメの最大長さを取る
{
	// The clip is resolved for the current facing, so the length can differ between front and back
	// clips of one animation.
	return spriteAnime.GetAnimation(_GetAnimeName(anime, Direction)).length;
}

public int GetFrameCount(CharaAnime anime)//フレーム数取得
{
	return spriteAnime.GetAnimation(_GetAnimeName(anime, Direction)).frameTimes.Count;
}

bool _Play(CharaAnime anime, int repeat, System.Action completed, CALLBACK_INFO[] callbacks, bool force)
{
	// A Walk request becomes EyeWalk with a WalkToEyeWalkPersent-in-100 chance; for example, a
	// value of 30 swaps it when Random.Range returns 0 to 29.
	if (anime == CharaAnime.Walk) if (UnityEngine.Random.Range(0, 100) < WalkToEyeWalkPersent) anime = CharaAnime.EyeWalk;

	// Returns false without touching anything when the same animation is already playing, unless
	// force is set.
	if (!force && _IsSameAnime(nowAnime, anime)) return false;

	// The previous animation's completion callback fires before the new one replaces it; _Clear
	// then drops its frame callbacks and resets frame tracking.
	_CallOnPlayCompleted();
	_Clear();

	// This runs after _Clear, because _Clear empties the callback table.
	_SetCallbackTable(callbacks);
	_SetSpriteLR(sprite);


	nowAnime = anime;
	// A negative repeat means loop forever; a positive value is the number of plays counted down
	// in _UpdateAnimeControll.
	animeRepeat = repeat;
	onPlayCompleted = completed;

	_SetAnime();

	if (!chara.IsNormal()) chara.UpdateColor(false);

	return true;
}

public CharaAnime CurrentAnime
{
	get { return nowAnime; }
}


public exSpriteAnimation exSpriteAnime
{
	get { return spriteAnime; }
}

public bool CustomerFlag
{
	set { m_CustomerFlag = value; }
	get { return m_CustomerFlag; }
}
#endregion


#region	UPDATE

//===================================================================
// UPDATE
//===================================================================
public void UpdateImage()
{
	_ChangeDirection();
	_UpdateAnimeControll();
	_SyncToolAnime();
}

public void Update()
{
	UpdateImage();

	// Frame-driven effects fire only when the displayed frame index differs from the one seen on
	// the last Update.
	if(spriteAnime != null)
	{
		int animeFrame = spriteAnime.GetCurFrameIndex();
		if(beforeAnimeFrame != animeFrame)
		{
			// Sound plays only when the previous Update ran on the immediately preceding Unity
			// frame, so a frame change seen after a pause or a skipped Update makes no sound;
			// effects still fire.
			if(beforeFrameCount + 1 == Time.frameCount) _UpdateSound(animeFrame);
			_UpdateGimik(animeFrame);
			beforeAnimeFrame = animeFrame;
		}
	}
	beforeFrameCount = Time.frameCount;

	if(nowAnime == CharaAnime.Run) _PlayRunningSE();
}

/// <summary>
/// Copies the body clip's current time onto every playing tool animation so tool parts stay on the
/// same frame as the body.
/// </summary>
void _SyncToolAnime()
{
	if (spriteAnime == null) return;

	exSpriteAnimState curState = spriteAnime.GetCurrentAnimation();
	if (curState == null) return;
	float time = curState.time;

	for (int i = 0, cnt = playingToolAnime.Count; i < cnt; ++i)
	{
		exSpriteAnimation anime = playingToolAnime[i];
		if (anime == null) continue;
		curState = anime.GetCurrentAnimation();
		if (curState == null) continue;
		curState.time = time;
	}
}
#endregion


#region	DIRECTION

//===================================================================
// DIRECTION
//===================================================================
void _ChangeDirection()
{
	// beforeDirection starts as Right in Awake, so the first Update facing another way also counts
	// as a change.
	if (beforeDirection == Direction) return;

	Character.DIRECTION prevDirection = beforeDirection;
	beforeDirection = Direction;

	// The clip only changes when front/back changes; a pure left/right turn keeps the clip and
	// mirrors the sprites instead.
	if (!Character.IsEqualFrontBack(Direction, prevDirection)) _SetAnime();
	if (!Character.IsEqualLeftRight(Direction, prevDirection))
	{
		_SetSpriteLR(sprite);
		_SetOtherAnimeLR();
	}
}

void _SetSpriteLR(exSprite sprite)
{
	Vector2 scale = sprite.scale;
	// Flips when the facing and the sign of scale.x disagree, for example facing left with scale.x
	// of 1, or facing right with scale.x of -1.
	if (Character.IsLeft(Direction) ^ (scale.x < 0.0f)) sprite.HFlip();
}

void _SetTransformPositionLR(Transform trans)
{
	Vector3 localPosition = trans.localPosition;
	// Mirrors the x position when it disagrees with the facing; for example, facing left with x =
	// 3 becomes x = -3.
	if (Character.IsLeft(Direction) ^ (localPosition.x < 0))
	{
		trans.localPosition = Vector3.Scale(localPosition, new Vector3(-1, 1, 1));
	}
}
#endregion


#region	CHARACTER ANIME PLAY

//===================================================================
// CHARACTER ANIME PLAY
//===================================================================
void Awake()
{
	spriteAnime = GetComponent<exSpriteAnimation>();
	sprite = GetComponent<exSprite>();
	chara = GetComponent<Character>();
	accessoryManager = GetComponent<CharacterAccessoryManager>();
	characterLayer = new CharacterLayer();
	if(shadow != null) shadowSprite = shadow.GetComponent<exSprite>();
	// A fixed starting direction that _ChangeDirection compares against on the first Update.
	beforeDirection = Character.DIRECTION.Right;

    switch (targetCameraType)
    {
        case TargetCameraType.UI:
            sprite.renderCamera = UICamera.Get();
            break;
        case TargetCameraType.Game:
            sprite.renderCamera = GameCamera.Get();
            break;
    }
}

public Character.DIRECTION Direction
{
	get { return chara.Direction; }
}

/// <summary>
/// Shows a single still frame: _Stop first ends the running animation (firing its completion
/// callback), and the tool and option parts are set to the same frame.
/// </summary>
public void SetFrame(CharaAnime anime, int frame)
{
	_Stop();

	string animeName = _GetAnimeName(anime, Direction);
	_SetOptionZindex(anime, Direction);
	spriteAnime.SetFrame(animeName, frame);
	_SetToolAnimeFrame(anime, frame);
	_SetOptionAnimeFrame(anime, frame);
	// With no animeState, _UpdateAnimeControll skips this character, so the still frame is never
	// replayed.
	animeState = null;
}


void _SetAnime()
{
	CharaAnime anime = nowAnime;
	// After _Stop sets nowAnime to None, a direction change still redraws the last animation
	// through prevAnime.
	if (anime == CharaAnime.None) anime = prevAnime;
	string animeName = _GetAnimeName(anime, Direction);

	// Tool animations are released and rebuilt on every play, so parts left over from the previous
	// animation do not remain visible.
	_StopOtherAnime();
	_PlayOtherAnime();

	if (animeName != null)
	{
        spriteAnime.Play(animeName);
		animeState = spriteAnime.GetAnimation(animeName);
		accessoryAnimeState = animeState;
	}

	_SetOptionZindex(anime, Direction);
}

/// <summary>
/// Runs only after the body clip has stopped playing, then either restarts it, switches it or ends
/// it based on animeRepeat.
/// </summary>
void _UpdateAnimeControll()
{
	if (spriteAnime == null || animeState == null) return;

	if (spriteAnime.IsPlaying()) return;

	if (animeRepeat < 0)
	{
		//ループ
		if (nowAnime == CharaAnime.EyeWalk)
		{
			// EyeWalk always returns to Walk; that Walk request may again be swapped to EyeWalk by
			// _Play's random chance.
			PlayLoop(CharaAnime.Walk, true);
		}
		else if (nowAnime == CharaAnime.Walk && UnityEngine.Random.Range(0, 100) < WalkToEyeWalkPersent)
		{
			PlayLoop(CharaAnime.EyeWalk, true);
		}
		else if (nowAnime == CharaAnime.Glad)
		{
			// Glad plays its full version once, then loops the GladMute animation.
			PlayLoop(CharaAnime.GladMute, true);
		}
		else
		{
			_StopOtherAnime();
			spriteAnime.Play(animeState.name);
			_PlayOtherAnime();
		}
		if(nowAnime != CharaAnime.None) _SetOptionZindex(nowAnime, Direction);
		return;
	}

	// After _Stop, animeRepeat is 0 and nowAnime is None, so this return keeps a finished
	// animation from being decremented again.
	if (nowAnime == CharaAnime.None) return;
	// For example, Play(anime, 3) replays with 2 left, then with 1, and calls _Stop at 0, giving
	// three plays; a repeat of 0 becomes -1 here and is then handled as a loop.
	animeRepeat--;
	if (animeRepeat > 0)
	{
		if (nowAnime == CharaAnime.Glad)
		{
			// Only the label changes here; the clip replayed below is still animeState.name, but
			// later option lookups use GladMute.
			nowAnime = CharaAnime.GladMute;
		}
		_StopOtherAnime();
		spriteAnime.Play(animeState.name);
		_PlayOtherAnime();

		if(nowAnime != CharaAnime.None) _SetOptionZindex(nowAnime, Direction);
	}
	else if (animeRepeat == 0)
	{
		_Stop();
	}
}

/// <summary>
/// Only matches that are found get cached; a name with no entry is searched again on every call and
/// returns null.
/// </summary>
CharaAnimeOptionParam.InnerClass GetOptionParam2(string animeName)
{
	if (!m_CacheCharaAnimeOptionParam2.ContainsKey(animeName))
	{
		// 検索して登録しとく
		foreach(CharaAnimeOptionParam.InnerClass curParam in GameController.sInstance.m_CharaAnimeOptionParam.Param)
		{
			if (curParam.AnimeName == animeName)
			{
				m_CacheCharaAnimeOptionParam2.Add(animeName, curParam);	
				break;
			}
		}
	}
	if (m_CacheCharaAnimeOptionParam2.ContainsKey(animeName))
	{
		return m_CacheCharaAnimeOptionParam2[animeName];
	}
	return null;
}

/// <summary>
/// Moves each base option part's sprite to the Z depth the parameter table lists for this animation
/// and facing, so parts stack correctly for front and back poses.
/// </summary>
void _SetOptionZindex(CharaAnime anime, Character.DIRECTION direction)
{
	//	タイトルループアニメでnullになるので抜けます
	if (anime == CharaAnime.None) return;

	//	オプションのZ位置を変更
	CharaAnimeOptionParam.InnerClass[]	curParamArray = GameController.sInstance.m_CharaAnimeOptionParamOld.Param;
	CharaAnimeOptionParam.InnerClass		curParam = null;

	//	キャラアニメに対象オプションアニメが含まれているかのチェック
	string[]	animeArray = anime2names[anime];
	// This older table is searched with an exact Front check, so any other direction searches the
	// _Back entry.
	if (direction == Character.DIRECTION.Front)
	{
		//	　向きがFrontの場合は、正面と全方向どちらかで検索
		if (animeArray.Length > 1)
		{
			//	後向きのアニメもあるならFrontで検索
			string	findAnimeName = AnimeNameCache.ToStringCache(anime) + "_Front";
			foreach(CharaAnimeOptionParam.InnerClass param in curParamArray)
			{
				if (param.AnimeName == findAnimeName)
				{
					curParam = param;
					break;
				}
			}
		}
		else
		{
			//	後向きのアニメが無い場合はBothで検索
			string	findAnimeName = AnimeNameCache.ToStringCache(anime) + "_Both";
			foreach(CharaAnimeOptionParam.InnerClass param in curParamArray)
			{
				if (param.AnimeName == findAnimeName)
				{
					curParam = param;
					break;
				}
			}
		}
	}
	else
	{
		//	　向きがBackの場合は、背面と全方向どちらかで検索
		if (animeArray.Length > 1)
		{
			//	後向きのアニメもあるならBackで検索
			string	findAnimeName = AnimeNameCache.ToStringCache(anime) + "_Back";
			foreach(CharaAnimeOptionParam.InnerClass param in curParamArray)
			{
				if (param.AnimeName == findAnimeName)
				{
					curParam = param;
					break;
				}
			}
		}
		else
		{
			//	後向きのアニメが無い場合はBothで検索
			string	findAnimeName = AnimeNameCache.ToStringCache(anime) + "_Both";
			foreach(CharaAnimeOptionParam.InnerClass param in curParamArray)
			{
				if (param.AnimeName == findAnimeName)
				{
					curParam = param;
					break;
				}
			}
		}
	}


	// CharaAnimeOptionParamが古いものだから今のアニメ名で検索する
	if (curParam == null)
	{
		// The newer table tests the Back bit instead, so a direction that includes Back uses _Back
		// and any other uses _Front.
		if (animeArray.Length > 1)
		{
			//	後向きのアニメもあるならオプション位置用アニメも検索
			if ((direction & Character.DIRECTION.Back) == Character.DIRECTION.None)
			{
				curParam = GetOptionParam2(AnimeNameCache.ToStringCache(anime) + "_Front");
			}
			else
			{
				curParam = GetOptionParam2(AnimeNameCache.ToStringCache(anime) + "_Back");
			}
		}
		else
		{
			//	後向きのアニメが無い場合はBothで検索
			curParam = GetOptionParam2(AnimeNameCache.ToStringCache(anime) + "_Both");
		}
	}

	if (curParam != null)
	{
		foreach(CharaAnimeOptionParam.OptionParts curOpt in curParam.OptionParts)
		{
			//	アニメのオプション用アタッチメント検索
			ChildObject childInfo = null;
			// Only listed base parts that are currently active children are moved; unknown or
			// inactive part names are skipped.
			if (curOpt != null && curOpt.OptionName.Length > 0 && IsBaseOptionParts(curOpt.OptionName) && m_ActiveChildObject.TryGetValue(curOpt.OptionName, out childInfo))
			{
				//	見つけたらZ位置更新
				childInfo.sprite.transform.localPosition = new Vector3(0, 0, characterLayer.GetOptionZValue(curOpt.OptionOrderIndex));
			}
		}
	}
}

/// <summary>
/// Exact, case-sensitive match against the fifteen part names whose depth _SetOptionZindex may
/// change.
/// </summary>
bool IsBaseOptionParts(string partsName)
{
	switch (partsName)
	{
	case "HandFrontLeft":		return true;
	case "HandFrontRight":		return true;
	case "LegFrontLeft":		return true;
	case "LegFrontRight":		return true;
	case "HandBackLeft":		return true;
	case "HandBackRight":		return true;
	case "LegBackLeft":			return true;
	case "LegBackRight":		return true;
	case "Tail":				return true;
	case "Body":				return true;
	case "Head":				return true;
	case "HeadBack":			return true;
	case "HandMask":			return true;
	case "LegMask":				return true;
	case "HandTool":			return true;
	}

	return false;
}

void _Stop()
{
	spriteAnime.Stop();
	_StopOtherAnime();
	// prevAnime keeps the stopped animation so _SetAnime can redraw it when the facing changes.
	prevAnime = nowAnime;
	nowAnime = CharaAnime.None;
	_Clear();
	// The callback runs last, after state is cleared, so it can start a new animation from a clean
	// state.
	_CallOnPlayCompleted();
}

void _Clear()
{
	// A value of -1 makes whatever frame shows next count as a change, so frame 0's sound and
	// effects fire.
	beforeAnimeFrame = -1;
	callbackTable.Clear();
}

void _CallOnPlayCompleted()
{
	if (onPlayCompleted == null) return;

	// The field is cleared before the call, so a Play started from inside the callback does not
	// run this same callback a second time.
	var oldfunc = onPlayCompleted;

	//	終了... ってPlayするとき再度呼ばれるから、オレオレ方式に変更。
	onPlayCompleted = null;

	oldfunc();
}

static void _RegisterAnime(CharaAnime anime, string animeName)
{
	// Dictionary.Add throws if the animation is registered twice.
	anime2names.Add(anime, new string[] { animeName });
}

static void _RegisterAnime(CharaAnime anime, string animeName1, string animeName2)
{
	// Index 0 is the front clip and index 1 the back clip, as read by _GetAnimeName.
	anime2names.Add(anime, new string[] { animeName1, animeName2 });
}

public static string GetAnimeName(CharaAnime anime, Character.DIRECTION direction)
{
	if (anime == CharaAnime.None) return null;

	// The indexer throws for an animation that was never registered.
	string[] names = anime2names[anime];
	if (names.Length == 1) return names[0];

	return names[Character.IsFront(direction) ? 0 : 1];
}

static string _GetAnimeName(CharaAnime anime, Character.DIRECTION direction)
{
	if (anime == CharaAnime.None) return null;

	string[] names = anime2names[anime];
	if (names.Length == 1) return names[0];

	return names[Character.IsFront(direction) ? 0 : 1];
}

/// <summary>
	/// 文字列がFrontアニメかの判定
	/// </summary>
	/// <returns>true:全部OK false:back</returns>
public static bool CheckFrontAnime(CharaAnime anime, string animeName)
{
	string[] names = null;
	if (!anime2names.TryGetValue (anime, out names)) return true;
	if (names == null) return true;
	if (names.Length <= 1) return true;

	for (int i = 0; i < names.Length; i++) {
		if (names [i].Equals (animeName) && i == 1) {
			return false;
		}
	}

	return true;
}
#endregion


#region	CHARACTER OPTION

/// <summary>
/// Activates the option's child object and records which animations should drive its
/// exSpriteAnimation, in both optionAnimeTable and obj2optionAnime.
/// </summary>
public void ActiveOption(CharaOption option)
{
	string optionKey = option.ToString();
	GameObject child = AcquireChildObject(optionKey, true);
	if (child == null) return;

	child.SetActive(true);

	exSpriteAnimation anime = child.GetComponent<exSpriteAnimation>();
	if (anime == null)
	{
		// Without an animation component the option is released and not recorded.
		ReleaseChildObject(child);
		return;
	}

	List<KeyValuePair<CharaAnime, string[]>> animeInfo;
	// An option with no registered animations stays active but is not recorded, so DeactiveOption
	// will not find its animation entries.
	if (!option2anime.TryGetValue(optionKey, out animeInfo)) return;

	foreach (var obj2anime in animeInfo)
	{
		Dictionary<exSpriteAnimation, string[]> optionInfo;
		if (!optionAnimeTable.TryGetValue(obj2anime.Key, out optionInfo))
		{
			optionInfo = new Dictionary<exSpriteAnimation, string[]>();
			optionAnimeTable.Add(obj2anime.Key, optionInfo);
		}
		// Dictionary.Add throws if this animation component is already recorded for the animation.
		optionInfo.Add(anime, obj2anime.Value);

		List<CharaAnime> animeList;
		if (!obj2optionAnime.TryGetValue(anime, out animeList))
		{
			animeList = new List<CharaAnime>();
			obj2optionAnime.Add(anime, animeList);
		}
		animeList.Add(obj2anime.Key);
	}
}

/// <summary>
/// Undoes ActiveOption: releases the child and removes its animation from both lookup tables.
/// </summary>
public void DeactiveOption(CharaOption option)
{
	Transform trans = transform.FindChild(option.ToString());
	if (trans == null) return;

	GameObject child = trans.gameObject;
	ReleaseChildObject(child);

	exSpriteAnimation anime = child.GetComponent<exSpriteAnimation>();

	List<CharaAnime> animeList;
	if (!obj2optionAnime.TryGetValue(anime, out animeList)) return;

	foreach (var animeType in animeList)
	{
		Dictionary<exSpriteAnimation, string[]> optionInfo;
		if (!optionAnimeTable.TryGetValue(animeType, out optionInfo)) continue;

		optionInfo.Remove(anime);

		// Empty inner tables are dropped, so _GetOptionAnimeInfo finds nothing for that animation
		// afterwards.
		if (optionInfo.Count == 0)
		{
			optionAnimeTable.Remove(animeType);
		}
	}
	obj2optionAnime.Remove(anime);
}

static void _RegisterOptionAnime(CharaAnime anime, string obj, string animeName)
{
	_RegisterOptionAnime(anime, obj, new string[] { animeName });
}

static void _RegisterOptionAnime(CharaAnime anime, string obj, string animeName1, string animeName2)
{
	_RegisterOptionAnime(anime, obj, new string[] { animeName1, animeName2 });
}

/// <summary>
/// Registrations accumulate per option object name; the second array entry, when present, is the
/// back-facing clip.
/// </summary>
static void _RegisterOptionAnime(CharaAnime anime, string obj, string[] playAnime)
{
	List<KeyValuePair<CharaAnime, string[]>> animeInfo;
	if (!option2anime.TryGetValue(obj, out animeInfo))
	{
		animeInfo = new List<KeyValuePair<CharaAnime, string[]>>();
		option2anime.Add(obj, animeInfo);
	}
	animeInfo.Add(new KeyValuePair<CharaAnime, string[]>(anime, playAnime));
}

IEnumerable<KeyValuePair<exSpriteAnimation, string[]>> _GetOptionAnimeInfo(CharaAnime anime)
{
	Dictionary<exSpriteAnimation, string[]> animeTable; 
	// Yields lazily, so the table must not change while a caller is still iterating.
	if (!optionAnimeTable.TryGetValue(anime, out animeTable)) yield break;

	using (var e = animeTable.GetEnumerator())
	{
		while (e.MoveNext())
		{
			var obj2animes = e.Current;
			yield return obj2animes;
		}
	}
}

//===================================================================
// CHARACTER OPTION COLOR
//===================================================================
public void SetColor(Color _col, bool isAll = false)
{
	//color変更で影のゲームオブジェクトも色変更しようとして処理負荷がかさむ為除外
	Transform myTrans = this.transform;
	// isAll is passed as includeInactive, so inactive sprites are recolored only when it is true.
	foreach (exSprite sp in GetComponentsInChildren<exSprite>(isAll))
	{
		// The shadow and any name listed in fixedColorObjects keep their color.
		if (sp == shadowSprite || fixedColorObjects.ContainsKey(sp.name))
			continue;

		if (sp != null)
		if (sp.transform.parent == myTrans ||
			sp.transform == myTrans) {
			sp.color = _col;
			sp.Commit();
		}
	}
}
#endregion


#region	CHARACTER OPTION ANIME

//===================================================================
// CHARACTER OPTION ANIME
//===================================================================
void _PlayOptionAnime()//オブジェクト毎のアニメ設定情報から、アニメ再生
{
	foreach (KeyValuePair<exSpriteAnimation, string[]> anime in _GetOptionAnimeInfo(nowAnime))
	{
		exSpriteAnimation obj = anime.Key;
		string[] play = anime.Value;
		// The back clip is used only when two clips are registered and the character faces back.
		obj.Play(play[(play.Length < 2 || !Character.IsBack(Direction) ? 0 : 1)]);
	}
}

void _StopOptionAnime()
{
	foreach (KeyValuePair<exSpriteAnimation, string[]> anime in _GetOptionAnimeInfo(nowAnime))
	{
		exSpriteAnimation obj = anime.Key;
		obj.Stop();
	}
}

void _SetOptionAnimeFrame(CharaAnime anime, int frame)
{
	foreach (KeyValuePair<exSpriteAnimation, string[]> animeInfo in _GetOptionAnimeInfo(anime))
	{
		exSpriteAnimation obj = animeInfo.Key;
		string[] play = animeInfo.Value;
		string anime_name = play[(play.Length < 2 || !Character.IsBack(Direction) ? 0 : 1)];
		obj.SetFrame(anime_name, frame);
	}
}
#endregion


#region	CHARACTER ANIME PLAY OTHER

//===================================================================
// CHARACTER ANIME PLAY OTHER
//===================================================================
void _PlayOtherAnime()
{
	_PlayToolAnime();
	_PlayOptionAnime();
}

void _StopOtherAnime()
{
	_StopToolAnime();
}

void _SetOtherAnimeLR()
{
	for (int i = 0, cnt = playingToolAnime.Count; i < cnt; ++i)
	{
		var toolAnime = playingToolAnime[i];
		_SetSpriteLR(toolAnime.GetComponent<exSprite>());
	}

	foreach(var obj in obj2optionAnime.Keys)
	{
		_SetSpriteLR(obj.GetComponent<exSprite>());
	}
}
#endregion

#region	CHARACTER ANIME PLAY TOOL

//===================================================================
// CHARACTER ANIME PLAY TOOL
//===================================================================
public void SetToolColor(CharaAnime anime, string toolName, Color color)
{
	// The color is stored per tool name and applied the next time _PlayToolAnime starts that tool;
	// entries are never removed here.
	if (toolColorSpecific.ContainsKey(toolName))
	{
		toolColorSpecific[toolName] = color;
	}
	else
	{
		toolColorSpecific.Add(toolName, color);
	}
}

void _PlayToolAnime()
{
	// The list comes from a pool and is released at the end of the method.
	var toolAnimes = ListPool<KeyValuePair<TOOL_ANIME_DEF, Transform>>.Get();
	_GetToolAnimeDefs(nowAnime, toolAnimes);

	for (int i = 0, cnt = toolAnimes.Count; i < cnt; ++i)
	{
		var kv = toolAnimes[i];
		var tool = kv.Key;
		var trans = kv.Value;
		var obj = trans.gameObject;
		var anime = obj.GetComponent<exSpriteAnimation>();

		var objSprite = anime.GetComponent<exSprite>();

		Color col;
		if (toolColorSpecific.TryGetValue(tool.ToolName, out col))
		{
			objSprite.color = col;
		}

		if (!obj.activeInHierarchy) obj.SetActive(true);
		_SetSpriteLR(objSprite);
		anime.Play(tool.AnimeName);
		// Tracked here so _SyncToolAnime, _SetOtherAnimeLR and _StopToolAnime can reach it.
		playingToolAnime.Add(anime);
	}

	ListPool<KeyValuePair<TOOL_ANIME_DEF, Transform>>.Release(toolAnimes);
}

bool CheckAnotherPattern(CharaAnime anime, TOOL_ANIME_DEF tool)
{
	if (accessoryManager == null)
		return false;
	//専用SPアニメ防止の為、共通ツールアニメーションをオミットする：注文した客待ちアニメ対策
	if (m_CustomerFlag) {
		switch (anime)
		{
			case CharaAnime.Sitdown:
			case CharaAnime.Sitdown2:
			case CharaAnime.Situp2:
			case CharaAnime.SleepBegin:
			case CharaAnime.SleepChairEnd: 
				if (tool.ToolName.Equals("LegFrontLeft") || tool.ToolName.Equals("LegFrontRight"))
					return true;
				break;
		}
		if (anime == CharaAnime.EatBegin || anime == CharaAnime.EatMiddle || anime == CharaAnime.CustomerEatMiddle) {
			if (tool.ToolName.Equals ("HandFrontLeft")) {
				return true;
			}
		}
	}
	return false;
}

void _GetToolAnimeDefs(CharaAnime anime, List<KeyValuePair<TOOL_ANIME_DEF, Transform>> outDefs)
{
	outDefs.Clear();

	List<TOOL_ANIME_DEF> defs;
	if (!anime2toolAnimeDef.TryGetValue(anime, out defs)) return;

	// Tools typed Both play in either facing; Front or Back tools play only when the facing
	// matches.
	ToolAnimeType type = Character.IsFront(Direction) ? ToolAnimeType.Front : ToolAnimeType.Back;

	for (int i = 0, cnt = defs.Count; i < cnt; ++i)
	{
		var def = defs[i];
		if (CheckAnotherPattern(anime, def))
			continue;
		if (def.Type != ToolAnimeType.Both && def.Type != type) continue;
		// Tools whose child object cannot be acquired are skipped.
		var obj = AcquireChildObject(def.ToolName, true);
		if (obj == null) continue;
		outDefs.Add(new KeyValuePair<TOOL_ANIME_DEF, Transform>(def, obj.transform));
	}
}

void _SetToolAnimeFrame(CharaAnime anime, int frame)
{
	var toolAnimes = ListPool<KeyValuePair<TOOL_ANIME_DEF, Transform>>.Get();
	_GetToolAnimeDefs(anime, toolAnimes);

	for (int i = 0, cnt = toolAnimes.Count; i < cnt; ++i)
	{
		var kv = toolAnimes[i];
		var tool = kv.Key;
		var trans = kv.Value;
		var obj = trans.gameObject;
		var anim = obj.GetComponent<exSpriteAnimation>();

		// Unlike _PlayToolAnime, the tool color override is not applied here.
		obj.SetActive(true);
		_SetSpriteLR(anim.GetComponent<exSprite>());
		anim.SetFrame(tool.AnimeName, frame);
		playingToolAnime.Add(anim);
	}

	ListPool<KeyValuePair<TOOL_ANIME_DEF, Transform>>.Release(toolAnimes);
}

exSpriteAnimation _GetToolAnimation(string name)
{
	// Matches by GameObject name and returns the first playing tool with that name, or null.
	exSpriteAnimation[] temp = playingToolAnime.Where(anime => anime.name == name).ToArray();
	return temp.Length == 0 ? null : temp[0];
}

void _StopToolAnime()
{
	for (int i = 0, cnt = playingToolAnime.Count; i < cnt; ++i)
	{
		var anim = playingToolAnime[i];
		var obj = anim.gameObject;

		// Already inactive objects are not stopped again but are still released.
		if (obj.activeSelf)
		{
			anim.Stop();
			obj.SetActive(false);
		}

		ReleaseChildObject(anim.gameObject);
	}
	// Clearing the list ensures the next _PlayToolAnime starts from an empty set of tools.
	playingToolAnime.Clear();
}

static void _RegisterToolAnime(CharaAnime anime, string toolObjName, string animeName, ToolAnimeType type = ToolAnimeType.Both)
{
	List<TOOL_ANIME_DEF> toolDefs;
	if (!anime2toolAnimeDef.TryGetValue(anime, out toolDefs))
	{
		toolDefs = new List<TOOL_ANIME_DEF>();
		anime2toolAnimeDef.Add(anime, toolDefs);
	}

	// Tools play in the order they were registered for the animation.
	toolDefs.Add(new TOOL_ANIME_DEF(toolObjName, animeName, type));
}
#endregion


#region	CALLBACK

//===================================================================
// CALLBACK
//===================================================================
void _SetCallbackTable(CALLBACK_INFO[] callbacks)
{
	if (callbacks == null) return;

	for (int i = 0, cnt = callbacks.Length; i < cnt; ++i)
	{
		var callback = callbacks[i];
		// Dictionary.Add throws if two callbacks share the same frame.
		callbackTable.Add(callback.animeFrame, callback.action);
	}
}

void AnimeEvent(int frame)
{
	_UpdateCallback(frame);
}

void _UpdateCallback(int frame)
{
	System.Action action;
	// Frames with no registered callback are ignored.
	if (callbackTable.TryGetValue(frame, out action))
	{
		action();
	}
}
#endregion

#region	ACCESSORY

//===================================================================
// ACCESSORY
//===================================================================
public void SyncAccessoryAnime(bool force = false)
{
	List<Accessory> accessoryList = accessoryManager.GetAccessoryList();
	// A character with no accessories does nothing here.
	if (accessoryList.Count <= 0) return;

	string clipName = accessoryAnimeState != null && accessoryAnimeState.clip != null
		? accessoryAnimeState.clip.name
		: null;

	for (int i = 0, cnt = accessoryList.Count; i < cnt; ++i)
	{
		Accessory accessory = accessoryList[i];
		AccessoryTransform.FrameKey frameKey = GetFrameKey(accessory.specificPartType);

		// 尻尾を見せてしまう為、眠る系アニメーション時は尻尾の非表示処理をしない
		string frameName = frameKey.spriteName;
		// The first-character check skips the string comparisons for frame names that do not start
		// with 's'.
		if (frameName.Length > 0 && frameName[0] == 's')
		{
			// Non-animated accessories keep their current frame while these sleep frames line up
			// with the matching sleep clips.
			if (!accessory.animation
				&& clipName != null
				&& ((frameName == "sleep03" && clipName == "sleepBegin_01") ||
					(frameName == "sleep05" && clipName == "sleeping_01") ||
					(frameName == "sleep04" && clipName == "sleepEnd_01")
				)) continue;
		}

		bool isSetDefaultEyeMode = true;
		//eye_special_aを呼ばない為の処理

		if ((CurrentAnime == CharaAnime.Heartbroken)
			|| (CurrentAnime == CharaAnime.HeartbrokenWalk))
		{
			if (accessory.name.Equals("COLOR_EYE"))
			{
				accessory.SetEyeMode(4);
				isSetDefaultEyeMode = false;
			}
		}
		
		if (isSetDefaultEyeMode)
		{
			accessory.SetEyeMode(0);
		}

		accessory.SetFrame(frameKey, force);
	}
}

protected static void _RegisterAccessorySpecificSprite(string spriteAnimeName, Accessory.SpecificPartType type, string targetObjectName)
{
	// Dictionary.Add throws if the same clip name and part type are registered twice.
	m_SyncSpecificPartsTable.Add(new SyncSpecificPartKey() { spriteAnimeName = spriteAnimeName, partType = type }, targetObjectName);
}
#endregion
}
