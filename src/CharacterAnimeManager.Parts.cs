/*
 * Handles the extras that ride on top of a character's sprite animation: gimmick child objects
 * (nail, mabuta, jidanda particles), shadow visibility, per-frame sound effects, and the sprite
 * name an accessory should be aligned to. Child objects come from static per-name pools built from
 * children of CatController.sInstance.characterPrefab. Each one is parented under this character,
 * tracked by name in m_ActiveChildObject, and handed back to its pool on release. _UpdateGimik and
 * _UpdateSound take a frame number and branch on nowAnime. GetFrameKey and TryGetSpesificFrameInfo
 * use m_SyncSpecificPartsTable and anime2toolAnimeDef so an accessory follows a tool child's
 * sprite at the same frame index.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;


/**
 *	　キャラクタのアニメーションを管理するコンポーネントです
 */
public partial class CharacterAnimeManager : MonoBehaviour {

    // アニメの構成要素
    public enum ToolAnimeType
    {
        /// <summary>
        /// GetCharaAnimeFromSpriteAnimeName yields Both when a CharaAnime has a single sprite
        /// animation name, Front for index 0 of a two-name entry and Back for index 1.
        /// </summary>
        Front,
        Back,
        Both,
	}

	/// <summary>
	/// Links a tool child object name to the sprite animation it plays for one facing;
	/// anime2toolAnimeDef holds lists of these per CharaAnime.
	/// </summary>
	private struct TOOL_ANIME_DEF
	{
		public readonly string ToolName;
		public readonly string AnimeName;
		public readonly ToolAnimeType Type;
		public TOOL_ANIME_DEF(string toolName, string animeName, ToolAnimeType type = ToolAnimeType.Both)
		{
			this.ToolName = toolName;
			this.AnimeName = animeName;
			this.Type = type;
		}
	}

	// スプライトアニメの子オブジェクトで位置のシンクロが取れているもの
	//  親子間のアニメの要素(スプライト)が対応してない場合に、親子間でスプライトのズれが起こるので、それを無理やり解決するためのキー
	private struct SyncSpecificPartKey
	{
		//　スプライトアニメ
		public string spriteAnimeName;

		//  装飾品
		public Accessory.SpecificPartType partType;
	}

	/// <summary>
	/// Keys are equal only when both the part type and the animation name match.
	/// </summary>
	private class SyncSpecificPartKeyComparer : IEqualityComparer<SyncSpecificPartKey>
	{
		public bool Equals(SyncSpecificPartKey x, SyncSpecificPartKey y)
		{
			return x.partType == y.partType && x.spriteAnimeName == y.spriteAnimeName;
		}

		public int GetHashCode(SyncSpecificPartKey obj)
		{
			// The enum value is added to the string hash, and the sum wraps in C#'s default
			// unchecked context. A null spriteAnimeName would throw here.
			return (int)obj.partType + obj.spriteAnimeName.GetHashCode();
		}
	}

	/** アニメ再生時のコールバック情報 */
	public class CALLBACK_INFO
	{
		public int animeFrame;
		public Action action;

		public CALLBACK_INFO(int frame_, Action action_)
		{
			animeFrame = frame_;
			action = action_;
		}
	}

	/// <summary>
	/// Copies the current animation and repeat flag into the underscore-prefixed fields.
	/// </summary>
	private void DebugUpdate()
	{
		_currentAnime = nowAnime;
		_animeRepeat = animeRepeat;
	}

	public float DebugGetAnimeLength(CharaAnime anime)
	{
		// Component references are fetched again here, so this can run before they are cached
		// anywhere else.
		spriteAnime = GetComponent<exSpriteAnimation>();

		sprite = GetComponent<exSprite>();

		chara = GetComponent<Character>();

		var clip = spriteAnime.GetAnimation(_GetAnimeName(anime, Direction)).clip;
		// Gives playback time in seconds: a clip of length 2 at speed 0.5 gives 4. A speed of 0
		// makes float division return infinity.
		return clip.length / clip.speed;
	}

	//デバッグ用にスプライトアニメのみ再生
	public void DebugPlaySpriteAnime(string name)
	{
		___stopAnime = true;
		
		// The check keeps repeated calls from restarting the clip from its first frame.
		if (spriteAnime.IsPlaying (name) == false) {
			spriteAnime.Play (name);
		}
	}

	//方向のみ指定
	public void DebugSetDirection(CharaAnime anime, bool back)
	{
		// Bit value 2 of Direction marks back-facing, and the other bits are kept. For example, 3
		// with back false gives 3 & ~2 = 1, and 1 with back true gives 3.
		int dir = ((int)chara.Direction) & ~2;
		dir = dir | (back ? 2 : 0);
		chara.Direction = (Character.DIRECTION)dir;

		// Only the back bit (2 or 0) is passed for z ordering, not the full direction.
		_SetOptionZindex(anime, (Character.DIRECTION)(back ? 2 : 0));
	}

	//キャラクタのアニメーションを指定
	public void DebugPlayCharaAnime(CharaAnime anime, bool back)
	{
		___stopAnime = false;

		int dir = ((int)chara.Direction) & ~2;
		dir = dir | (back ? 2 : 0);
		chara.Direction = (Character.DIRECTION)dir;

		// 指定方向
		_SetOptionZindex(anime, (Character.DIRECTION)(back ? 2 : 0));
		PlayLoop(anime, false);
	}

	//デバッグ用にスプライトアニメのみ停止
	public void DebugStopSpriteAnime()
	{
		___stopAnime = true;

		_Stop();
	}

	//デバッグ用にスプライトアニメの特定時刻を表示
	public void DebugSetSpriteFrame(string name, int index)
	{
		___stopAnime = true;

		// This call also sets ___stopAnime and runs _Stop, so the frame set next is not
		// overwritten by playback.
		DebugStopSpriteAnime();

		spriteAnime.SetFrame(name, index);

		// Pointing both states at this clip makes GetFrameKey resolve accessory sprites against
		// the frozen debug frame.
		animeState = spriteAnime.GetAnimation(name);
		accessoryAnimeState = animeState;
	}

	//デバッグ用にスプライトアニメ名から、キャラアニメのパターンを取得
	//	フレームエディタで表示する時のキャラアニメを取得し、キャラアニメを再生できるようにするため
	//	アニメーションが再生できるスプライトアニメの要素かもしれないので、キャラアニメのリストを返却
	public CharaAnime[] DebugGetCharaAnimeFromSpriteAnime(string spriteAnimeName)
	{
		// A sprite animation can be shared by several character animations, so every CharaAnime
		// whose name list contains it is collected. The set drops duplicates.
		var result = new HashSet<CharaAnime>();
		foreach (KeyValuePair<CharaAnime, string[]> item in anime2names)
		{
			if (Array.IndexOf(item.Value, spriteAnimeName) == -1)
			{
				continue;
			}

			result.Add(item.Key);
		}

		var charaAnimes = result.ToArray();

		// 列挙値の順に並べる
		Array.Sort(charaAnimes);

		return charaAnimes;
	}

	/**
	 *	影の表示非表示
	 */
	public void SetActiveShadow(bool flag)
	{
		shadow.SetActive(flag);
		// skipShadow stops the default branch of _UpdateGimik from turning the shadow back on.
		skipShadow = !flag;
	}

	/**
	 *	ギミック・コールバック呼び出しができます
	 */
	void _UpdateGimik(int frame)
	{
		// Only the default branch releases the nail, particles and mabuta and restores the shadow.
		// The listed sitting-type animations just hide the shadow.
		switch(nowAnime)
		{
			case CharaAnime.Sitdown:
			case CharaAnime.Situp:
			case CharaAnime.Sit:
			case CharaAnime.Sitdown2:
			case CharaAnime.Situp2:
			case CharaAnime.Sit2:
			case CharaAnime.DrumSet_HH:
			case CharaAnime.DrumSet_HHSN:
			case CharaAnime.DrumSet_Move:
			case CharaAnime.DrumSet_Fill:
			case CharaAnime.DrumSet_Flam:
			case CharaAnime.DrumSet_Pause:
			case CharaAnime.Facility_DRESSMAKER_PRE:
			case CharaAnime.Facility_DRESSMAKER:
			case CharaAnime.SitFront:
			case CharaAnime.SitBack:
			case CharaAnime.SitSide:
			case CharaAnime.Sit3:
			case CharaAnime.SitSide_ShakeHand:
			case CharaAnime.SitSide_WithoutTail:
			case CharaAnime.SitSide_ShakeHandWithoutTail:
			case CharaAnime.TeaPourBegin:
			case CharaAnime.TeaPourMiddle:
			case CharaAnime.TeaPourEnd:
            case CharaAnime.SitShakeBack:
            case CharaAnime.SitWithFloat:
            case CharaAnime.SitShake:
			{
				shadow.SetActive(false);
			}
				break;

			case CharaAnime.Hammer:
			{
				// The nail shows for frames 0 to 25 inclusive. From frame 26 it is released back
				// to its pool.
				SetNail(frame <= 25);
			}
				break;

			case CharaAnime.Heartbroken:
			case CharaAnime.Heartbroken2:
			case CharaAnime.HeartbrokenWalk:
			{
				//マブタをつける
				SetMabuta(true);
			}
				break;

			case CharaAnime.Angry:
			{ //地面に着地するフレームで地団駄が落ちて地面に衝突する
				// Emission starts on frame 0 and stops on frame 14, so the particles last one
				// stomp cycle.
				if(frame == 0)
				{
					SetJitandaParticle(true);
				}else if(frame == 14)
				{
					SetJitandaParticle(false);
				}
			}
				break;

			// Rickshaw leaves the shadow and any gimmick objects exactly as they are.
			case CharaAnime.Rickshaw:
			{
			}
				break;
			
			
			default:
			{
				// The shadow comes back only if it exists, is hidden, and was not turned off
				// through SetActiveShadow(false).
				if (shadow && 
				    !shadow.activeSelf && 
				    skipShadow == false)
				{
					shadow.SetActive(true);
				}
				if (nail) { SetNail(false); }
				if (jidandaParticle) { SetJitandaParticle(false); }
				if (mabuta) { SetMabuta(false); }
			}
				break;
		}
	}

	/**
	 *	指輪カメオの表示非表示
	 */
	private void SetNail(bool enable)
	{
		if(enable == true)
		{
			GameObject nailObject;
			// The nail is acquired lazily. A null from AcquireChildObject (name disabled, creation
			// off, or no such prefab child) leaves it unshown without error.
			if(nail == null)
			{
				nailObject = AcquireChildObject("nail");
				if(nailObject == null) { return; }
				nail = nailObject.GetComponent<exSprite>();
			}else
			{
				nailObject = nail.gameObject;
			}

			if(nailObject.activeSelf == false)
			{
				nailObject.SetActive(true);
			}

			_SetSpriteLR(nail);
		}else
		{
			// Clearing the field after release makes the next enable acquire a fresh pooled
			// object.
			if(nail != null)
			{
				ReleaseChildObject(nail.gameObject);
				nail = null;
			}
		}
	}

	/**
	 *	地団駄パーティクルの表示非表示
	 */
	public void SetJitandaParticle(bool isEnable)
	{
		if(isEnable)
		{
			var particle = jidandaParticle;
			// Setup runs only on first acquisition. Enabling again while the emitter is held
			// changes nothing.
			if(particle == null)
			{
				var particleObject = AcquireChildObject("jidanda");
				if(particleObject == null) { return; }
				jidandaParticle = particle = particleObject.GetComponent<ParticleEmitter>();
				_SetTransformPositionLR(particle.transform);
				particle.gameObject.SetActive(true);
				particle.emit = true;
			}
		}else
		{
			var particle = jidandaParticle;
			if(particle != null)
			{
				// Emission is stopped and live particles cleared before pooling, so a reused
				// emitter starts empty.
				particle.emit = false;
				particle.ClearParticles();
				ReleaseChildObject(particle.gameObject);
				jidandaParticle = null;
			}
		}
	}

	/** SEを再生する時間を登録 */
	private static void _RegisterPlaySound(CharaAnime anime, int frame, SoundManager.SE se)
	{
		Dictionary<int, SoundManager.SE> times;
		if(soundDefTable.TryGetValue(anime, out times) == false)
		{
			times = new Dictionary<int, SoundManager.SE>();
			soundDefTable.Add(anime, times);
		}

		// Dictionary.Add throws ArgumentException if the same frame is registered twice for one
		// animation.
		times.Add(frame, se);
	}

	/** 登録された時間にSEを再生 */
	private void _UpdateSound(int frame)
	{
		Dictionary<int, SoundManager.SE> times;
		SoundManager.SE se;
		// Each frame plays at most one table entry. Glad also plays a random SE at frame 0 on top
		// of that.
		if(soundDefTable.TryGetValue(nowAnime, out times) && times.TryGetValue(frame, out se))
		{
			PlaySE(se);
		}

		// 直接記述してしまいます。
		switch(nowAnime)
		{
			case CharaAnime.Glad:
			{
				if(frame == 0)
				{
					PlayGladSE();
				}
			}
				break;
		}
	}

	/** 走るSEがなっていいですなるフラグを立ます */
	private void _PlayRunningSE()
	{
		//player controlの方でCharacterAnimeManager.PlayRunningSEをfalseにする
		if (chara.Mute)
		{
			return;
		}
		PlayRunningSE = true;

		return;
	}

	/** 喜びSEをランダムで鳴らす */
	public void PlayGladSE()
	{
		// The int overload of Random.Range excludes its maximum. With 10 and 13, only 10, 11 or 12
		// can be picked.
		int gladSE = UnityEngine.Random.Range(GLAD_SE_BEGIN, GLAD_SE_END);
		PlaySE((SoundManager.SE)gladSE);
	}

		#region SE関連

	/** SEを既に鳴らしているかどうか */
	protected bool IsPlayingSE(SoundManager.SE se)
	{
		return EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(se);
	}

	/// <summary>
	/// 猫のセリフのテキストボックスが表示されているかなど、
	/// 状態からみてSE再生が可能かどうかを返す
	/// 主に画像取得会話などで使用
	/// </summary>
	/// <returns></returns>
	public static bool IsEnabledPlaySE()
	{
		// All three must hold: no shop dialog open, the boot scene finished, and
		// CatController.EnabledSE set.
		return !TutorialUtility.IsOpeningShopDialog() && BootController.QuitBootScene && CatController.EnabledSE;
	}

	/** キャラクタ再生状況を考慮してSEを再生 */
	protected void PlaySE(SoundManager.SE se, bool overlap = false)
	{
		if (chara.Mute)
		{
			return;
		}
		// Checks run in order: muted character, the same SE already playing (unless overlap is
		// true), then the global gate.
		if (overlap == false && IsPlayingSE(se))
		{
			return;
		}

		// ★画像取得会話やミニゲーム以外は会話中につき、SE再生はしない.
		if (IsEnabledPlaySE() == false)
		{
			return;
		}

		EL_Singleton<SoundManager>.GetInstance().Play(se, -1);

	}

	public void Stop()
	{
		_Stop();
	}

	/** キャラクタのSEを停止 */
	protected void StopSE()
	{
		EL_Singleton<SoundManager>.GetInstance().StopSE(chara.m_NId);
	}

		#endregion


	/// <summary>
	/// Starts from this character's atlas and sprite. When a sync entry exists for the current
	/// accessory clip and part type, the sprite of the named child object is used instead, while
	/// the atlas stays this character's.
	/// </summary>
	public AccessoryTransform.FrameKey GetFrameKey(Accessory.SpecificPartType partType)
	{
		var key = new AccessoryTransform.FrameKey();
		key.atlas = this.sprite.atlas;

		exSprite sprite = this.sprite;
		if(accessoryAnimeState != null)
		{
			// s_SearchKey is a struct, so editing this local copy leaves the static value
			// unchanged.
			var searchKey = s_SearchKey;
			searchKey.spriteAnimeName = accessoryAnimeState.clip.name;
			searchKey.partType = partType;

			string syncSpesificPart_ObjectName;
			if(m_SyncSpecificPartsTable.TryGetValue(searchKey, out syncSpesificPart_ObjectName))
			{
				// 対象オブジェクトのキャッシュがあるなら
				if(m_CacheSyncSpecificSprite.TryGetValue(searchKey, out sprite))
				{
				}else
				{
					ChildObject childObject;
					if(m_ActiveChildObject.TryGetValue(syncSpesificPart_ObjectName, out childObject))
					{
						sprite = childObject.sprite;
					}

					// A null result is cached too. After that, this key always logs the error and
					// falls back to this character's sprite, even if the child appears later.
					m_CacheSyncSpecificSprite.Add(searchKey, sprite);
				}

				if(sprite == null)
				{
					// 見つからない時は自分のスプライトを利用する
					Debug.LogError("親スプライトの指定が入ってるのに、対象のスプライトが見つかりません." + sprite + " " + partType + " " + searchKey.spriteAnimeName);
					sprite = this.sprite;
				}
			}
		}

		key.spriteName = sprite.textureName;
		key.turn = Character.IsLeft(this.Direction);

		return key;
	}

	public static string GetAccessoryTargetSpriteName(exSpriteAnimClip clip, exSpriteAnimClip.FrameInfo frameInfo, Accessory.SpecificPartType type, Character chara)
	{
		string targetSpriteName;
		// A synced tool sprite takes precedence. Otherwise the frame's own texture name is used.
		if(TryGetSpesificFrameInfo(clip, frameInfo, type, chara, out targetSpriteName))
		{
            // 指定されているモノがあったならそれがオーバーライド対象
            return targetSpriteName;
		}

        // 指定されているモノがないならそのままスプライトを指定しておく
        return frameInfo.textureName;
	}

	public string GetAccessoryTargetSpriteNameFromCurrentFrame(Accessory.SpecificPartType type, string spriteAnimeName, int frameIndex)
	{
		// 再生中のアニメーションの
		var controlSpriteName = sprite.textureName;

		exSpriteAnimState state = spriteAnime.GetAnimation(spriteAnimeName);
		var frameInfos = state.clip.frameInfos;
		// A negative index means "use the current sprite": the first frame whose texture matches
		// it is used. A non-negative index must be below the clip's frame count.
		if(frameIndex < 0)
		{
			//自分のスプライト名で検索

			//とりあえず頭から検索し直す(同じスプライトを複数使っているアニメの場合、ほぼこの部分を通らないと思う)
			for(frameIndex = 0; frameIndex < frameInfos.Count; frameIndex++)
			{
				if(frameInfos[frameIndex].textureName == controlSpriteName)
				{
					return GetAccessoryTargetSpriteName(state.clip, frameInfos[frameIndex], type, this.chara);
				}
			}
		}else
		{
			return GetAccessoryTargetSpriteName(state.clip, frameInfos[frameIndex], type, this.chara);
		}

		//見つからなかった時はわからんのでこの子オブジェクトとサイズの合わせ方は諦める

		return controlSpriteName;
	}

	public AccessoryTransform.FrameKey DebugGetFrameKey(Accessory.SpecificPartType partType, string spriteAnimeName, int frameIndex)
	{
		var key = new AccessoryTransform.FrameKey();

		exSpriteAnimState state = spriteAnime.GetAnimation(spriteAnimeName);
		List<exSpriteAnimClip.FrameInfo> frameInfos = null;
		exSpriteAnimClip.FrameInfo frameInfo = null;
		exAtlas atlas = null;

		if(state != null)
		{
			frameInfos = state.clip.frameInfos;
		}
		if(frameInfos != null)
		{
			if(frameIndex >= 0 && frameIndex < frameInfos.Count)
			{
				frameInfo = frameInfos[frameIndex];
			}
		}
		if(frameInfo != null)
		{
			// The atlas stays null when the clip is missing or the index is out of range.
			atlas = frameInfo.atlas;
		}

		key.atlas = atlas;

		//キャラクタのアニメーションを再生していないのであカレントフレームが存在しないので
		// 自分以外のスプライトでつける
		key.spriteName = GetAccessoryTargetSpriteNameFromCurrentFrame(partType, spriteAnimeName, frameIndex);

		//方位を指定するとスプライトが間違うケースってそんなにあったかな？
		// ★たくさんあります（主にダンスのアニメーション）
		key.turn = Character.IsLeft(this.Direction);

		return key;
	}

	public static bool TryGetSpesificFrameInfo(exSpriteAnimClip clip, exSpriteAnimClip.FrameInfo frameInfo, Accessory.SpecificPartType partType, Character chara, out string toolSpriteName)
	{
		string targetObjectName;
		var animeName = clip.name;
		var key = new SyncSpecificPartKey();
		key.spriteAnimeName = animeName;
		key.partType = partType;
		toolSpriteName = string.Empty;

		// 対象オブジェクトがある？
		if(m_SyncSpecificPartsTable.TryGetValue(key, out targetObjectName) == false)
		{
			return false;
		}

		// アニメーションには対象の道具オブジェクトが再生すべきアニメーションを指定する
		var toolAnimeKey = GetCharaAnimeFromSpriteAnimeName(animeName);
		List<TOOL_ANIME_DEF> toolAnimeItem;
		if(anime2toolAnimeDef.TryGetValue(toolAnimeKey.Key, out toolAnimeItem) == false)
		{
			return false;
		}
		// Type must match exactly. A Both definition matches only animations with a single sprite
		// name, and Front or Back only two-name ones. For example, a back-facing clip (index 1)
		// selects the definition with Type Back.
		var toolAnims = toolAnimeItem.Where(def => def.ToolName == targetObjectName && def.Type == toolAnimeKey.Value).ToArray();
		// More than one match for the same tool and facing is treated as a setup error and throws;
		// zero matches returns false.
		if(toolAnims.Length == 0)
		{
			return false;
		}
		if(toolAnims.Length > 1)
		{
			Debug.LogError("あるアニメのツールに複数のアニメが設定されています。エンジニアを呼んで下さい。");
			throw new System.NotSupportedException();
		}

		// 対象のオブジェクト探します
		var objectTransform = chara.transform.Find(targetObjectName);
		if(objectTransform == null)
		{
			// もし居ないなら頭を抱えて生きていく
			Debug.LogWarning(targetObjectName + "がcharacterの下に居ません");
			return false;
		}

		var animeObject = objectTransform.GetComponent<exSpriteAnimation>();
		if(animeObject == null)
		{
			// アニメーション無いなら頭かかえて生きていく
			Debug.LogWarning("exSpriteAnimationが" + targetObjectName + "にありません");
			return false;
		}

		// これで対象のアニメーションを引っ張れる
		var targetToolAnime = animeObject.GetAnimation(toolAnims[0].AnimeName);

		//フレームが合わないのはとりあえず考えないものにする
		if(clip.frameInfos.Count != targetToolAnime.clip.frameInfos.Count)
		{
			Debug.LogWarning("親オブジェクトのフレーム数とツールのアニメのフレーム数が一致していません." + toolAnims[0].AnimeName);
			return false;
		}

		int index;
		for(index = 0; index < clip.frameInfos.Count; index++)
		{
			//早い話がレイアウトするオブジェクトと同じフレームのインデックスがほしいのです
			if(clip.frameInfos[index] == frameInfo)
			{
				break;
			}
		}

		// 見つからない
		if(clip.frameInfos.Count == index)
		{
			return false;
		}

		// あとはパーツと同じフレームのスプライトデータがほしいんやで
		toolSpriteName = targetToolAnime.clip.frameInfos[index].textureName;

		return true;
	}

	public static KeyValuePair<CharaAnime, ToolAnimeType> GetCharaAnimeFromSpriteAnimeName(string spriteAnimeName)
	{
		// Entries whose name list has any other length are skipped. The first match in dictionary
		// enumeration order wins.
		foreach (var item in anime2names)
		{
			var anime = item.Key;
			var animeNames = item.Value;

			// 完全に一致してる時は正面
			if(animeNames.Length == 1)
			{
				if(animeNames[0] == spriteAnimeName)
				{
					return new KeyValuePair<CharaAnime, ToolAnimeType>(anime, ToolAnimeType.Both);
				}
			}else if(animeNames.Length == 2)
			{
				//正面
				if(animeNames[0] == spriteAnimeName)
				{
					return new KeyValuePair<CharaAnime, ToolAnimeType>(anime, ToolAnimeType.Front);
				}

				//背面
				if(animeNames[1] == spriteAnimeName)
				{
					return new KeyValuePair<CharaAnime, ToolAnimeType>(anime, ToolAnimeType.Back);
				}
			}
		}

		return new KeyValuePair<CharaAnime, ToolAnimeType>(CharaAnime.None, ToolAnimeType.Both);
	}

	/** マブタの色を指定する */
	public void SetCustomerMabuta(Color color)
	{
		mabutaColor = color;
	}

	private void SetMabuta(bool enable)
	{
		if(enable)
		{
			GameObject mabutaObject;
			if(mabuta == null)
			{
				mabutaObject = AcquireChildObject("mabuta");
				if(mabutaObject == null) { return; }
				mabuta = mabutaObject.GetComponent<exSprite>();
			}else
			{
				mabutaObject = mabuta.gameObject;
			}

			// A null mabutaColor keeps the color AcquireChildObject gave the sprite.
			if(mabutaColor != null)
			{
				mabuta.color = mabutaColor.Value;
			}
			var mabutaTransform = mabuta.transform;
			var localPosition = mabutaTransform.localPosition;
			// Depth is reset on every enable, because a pooled object may carry another position.
			localPosition.z = CharacterLayer.TryGetAccessoryZValue(3);
			mabutaTransform.localPosition = localPosition;

			mabutaObject.SetActive(true);
			_SetSpriteLR(mabuta);
		}else
		{
			if(mabuta != null)
			{
				ReleaseChildObject(mabuta.gameObject);
				mabuta = null;
			}
		}
	}

	// 自分の子オブジェクトとして、スプライトを持つキャッシュを生成・取得.
	// 基本的にはキャッシュ用のプレハブは関数を使って取得する
	public GameObject AcquireChildObject(string name, bool actived = true)
	{
		// Returns null for names disabled through SetActiveChildObject or when creation is turned
		// off.
		if(noCreatedChildObject || m_DisableChildObject.Contains(name))
		{
			return null;
		}

		// _GetCache returns null when the prefab has no child with this name.
		var cache = _GetCache(name);
		if(cache == null)
		{
			return null;
		}

		var newObject = cache.Acquire();
		var newTransform = newObject.transform;
		// Pooled objects may have been moved or altered, so parent, transform, layer and the
		// enabled flags are restored from the prefab snapshot each time.
		newTransform.parent = transform;
		newTransform.localPosition = cache.localPosition;
		newTransform.localRotation = cache.localRotation;
		newTransform.localScale = cache.localScale;
		var layer = gameObject.layer;
		if(newObject.layer != layer)
		{
			newObject.layer = layer;
		}

		var render = newObject.GetComponent<Renderer>();
		if(render != null)
		{
			if(render.enabled != cache.rendererEnabled)
			{
				render.enabled = cache.rendererEnabled;
			}
		}

		var sprite = newObject.GetComponent<exSprite>();
		if((bool)sprite)
		{
			if(sprite.enabled != cache.spriteEnabled)
			{
				sprite.enabled = cache.spriteEnabled;
			}

			Color32 color;
			// Color priority is fixedColorObjects, then the two hand masks, then the character's
			// own color. Commit runs only when the color actually changes.
			if(fixedColorObjects.TryGetValue(name, out color) == false)
			{
				if(name == "HandMask")
				{
					color = handMaskColor;
				}else if(name == "HandFrontRight")
				{
					color = handFrontRightColor;
				}else
				{
					color = this.chara.charaColor;
				}
			}

			if(sprite.color != (Color)color)
			{
				sprite.color = (Color)color;
				sprite.Commit();
			}
		}

		if(actived)
		{
			newObject.SetActive(true);
		}
		// The key is the object's name, which Acquire strips of "(Clone)" to match the pool name.
		// Acquiring the same name twice replaces the earlier entry.
		m_ActiveChildObject[newObject.name] = new ChildObject{ gameObject = newObject, sprite = sprite };

		return newObject;
	}

	public void ReleaseChildObject(GameObject childObject)
	{
		if(childObject == null)
		{
			return;
		}

		// 表示状態解除
		childObject.SetActive(false);

		// The name doubles as the pool key. Objects without a pool are destroyed instead.
		var key = childObject.name;
		m_ActiveChildObject.Remove(key);

		// キャッシュに返却.
		var cache = _GetCache(key);
		if(cache != null)
		{
			cache.Release(childObject);
		}else
		{
			Destroy(childObject);
		}
	}

	private static ChildObjectCache _GetCache(string name)
	{
		ChildObjectCache cache;
		// The static table is shared by all characters. A missing prefab child is stored as null,
		// so the prefab is searched only once per name.
		if(s_ChildObjectCache.TryGetValue(name, out cache) == false)
		{
			var prefab = CatController.sInstance.characterPrefab;
			var childTransform = prefab.transform.FindChild(name);
			if(childTransform != null)
			{
				cache = new ChildObjectCache(childTransform.gameObject);
			}
			s_ChildObjectCache[name] = cache;
		}
		return cache;
	}

	// 使っていない物を含め、すべての子オブジェクトの表示状態を設定.
	public void ActiveChildObject(bool act)
	{
		// 素直にfor文で回す
		for(var i = 0; i < m_ActiveChildObject.Count; i++)
		{
			// ElementAt walks the dictionary from the start on every call, so cost grows with the
			// square of the count. Null entries are skipped.
			var item = m_ActiveChildObject.ElementAt(i);
			if(item.Value == null)
			{
				continue;
			}

			item.Value.gameObject.SetActive(act);
		}
	}

	/// <summary>
	/// This only affects later AcquireChildObject calls. Objects already acquired keep running.
	/// </summary>
	public void SetActiveChildObject(string name, bool actived)
	{
		if(actived == false)
		{
			m_DisableChildObject.Add(name);
		}else
		{
			m_DisableChildObject.Remove(name);
		}
	}

	private class ChildObject
	{
		public GameObject gameObject;
		public exSprite sprite;
	}

	/// <summary>
	/// Snapshots a prefab child's local transform and enabled flags once. Missing components count
	/// as enabled.
	/// </summary>
	private class ChildObjectCache
	{
		private GameObject m_RootObject;

		public readonly Vector3 localPosition;
		public readonly Quaternion localRotation;
		public readonly Vector3 localScale;
		public readonly bool spriteEnabled;
		public readonly bool rendererEnabled;

		private List<GameObject> m_CacheObjects = new List<GameObject>();

		public ChildObjectCache(GameObject rootObject)
		{
			this.m_RootObject = rootObject;
			this.localPosition = rootObject.transform.localPosition;
			this.localRotation = rootObject.transform.localRotation;
			this.localScale = rootObject.transform.localScale;

			var render = rootObject.GetComponent<Renderer>();
			if(render != null)
			{
				this.rendererEnabled = render.enabled;
			}else
			{
				this.rendererEnabled = true;
			}

			var sprite = rootObject.GetComponent<exSprite>();
			if(sprite != null)
			{
				this.spriteEnabled = sprite.enabled;
			}else
			{
				this.spriteEnabled = true;
			}
		}

		public GameObject Acquire()
		{
			if(m_RootObject == null)
			{
				return null;
			}
			var cacheObjects = m_CacheObjects;
			GameObject newObject = null;
			// Reuse is last-in first-out. Pooled objects destroyed meanwhile compare equal to null
			// in Unity and are thrown away.
			while(cacheObjects.Count > 0)
			{
				int lastIndex = cacheObjects.Count - 1;
				newObject = cacheObjects[lastIndex];
				cacheObjects.RemoveAt(lastIndex);
				if(newObject != null)
				{
					return newObject;
				}
			}
			newObject = GameObject.Instantiate(m_RootObject);
			// Stripping "(Clone)" keeps the instance name equal to the pool key.
			newObject.name = newObject.name.Replace("(Clone)", String.Empty);
			return newObject;
		}

		public void Release(GameObject obj)
		{
			// Released objects are parented under the CatController instance rather than this
			// character.
			obj.transform.parent = CatController.sInstance.transform;
			m_CacheObjects.Add(obj);
		}
	}

	/** 制作屋とかで使う用の中身を減らしたプレハブを作る */
	public static GameObject CreateShrinkPrefab(GameObject characterObject)
	{
		// Works on an inactive, unparented clone, so the source object is left untouched.
		var instance = Instantiate(characterObject);
		var name = instance.name;
		instance.name = name.Replace("(Clone)", string.Empty);

		instance.SetActive(false);
		instance.transform.parent = null;

		var instanceTransform = instance.transform;

		var removeChildNames = new HashSet<string>();
		{
			// ツールオブジェクト
			foreach(List<TOOL_ANIME_DEF> def in anime2toolAnimeDef.Values)
			{
				foreach(TOOL_ANIME_DEF child in def)
				{
					removeChildNames.Add(child.ToolName);
				}
			}

			// 不定アニメ
			removeChildNames.Add("jidanda");
			removeChildNames.Add("nail");
			removeChildNames.Add("FishingRod");
			removeChildNames.Add("mabuta");
			removeChildNames.Add("Apron");
		}

		// 削除するオブジェクトを列挙する
		var removeObjects = new HashSet<GameObject>();
		var childCount = instanceTransform.childCount;
		// Only direct children are checked. Targets are collected first so destroying them does
		// not shift indices during the loop.
		for(var i = 0; i < childCount; i++)
		{
			var childTransform = instanceTransform.GetChild(i);
			var childName = childTransform.name;
			if(removeChildNames.Contains(childName))
			{
				removeObjects.Add(childTransform.gameObject);
			}
		}

		foreach(GameObject removeObject in removeObjects)
		{
			if(removeObject != null)
			{
				// DestroyImmediate removes them right away, so the returned instance has no such
				// children.
				DestroyImmediate(removeObject);
			}
		}

		return instance;
	}
}

/// <summary>
/// Compares and hashes CharaAnime by its underlying integer value. Default is a shared instance.
/// </summary>
class CharaAnimeComparer : IEqualityComparer<CharaAnime>
{
	public static CharaAnimeComparer Default = new CharaAnimeComparer();

	public bool Equals(CharaAnime x, CharaAnime y)
	{
		return x == y;
	}

	public int GetHashCode(CharaAnime x)
	{
		return (int)x;
	}
}
