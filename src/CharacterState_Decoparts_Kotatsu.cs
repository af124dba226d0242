/*
 * Drives a character through a kotatsu visit: it walks to the entry point, sits, lies down or
 * sleeps there for a random time, then leaves. DecopartsRoutine stores the routine parameter and
 * the kotatsu in fields, so OnFinished and OnDecopartsMoving can call Finish on the same kotatsu
 * if the state ends early. When the kotatsu asks for it, head and body accessories are recorded at
 * the start, hidden while the character lies facing away, and shown again on the way out or when
 * the decoration moves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_Kotatsu : CharacterState_DecopartsBase
{
    const int SEATCOUNT = 4;
    /// <summary>
    /// Child names of the active body accessories, with "CL" removed. The list is only created when
    /// the sprite-disable flag holds, so code that reads it first checks that path ran.
    /// </summary>
    List<string> m_WearBodyList;
    /// <summary>
    /// Name of the head accessory to hide, with "CL" removed. It stays empty when no active head
    /// part was found.
    /// </summary>
    string m_CharacterWearHead = string.Empty;
    /// <summary>
    /// Set only on the sprite-disable path of DecopartsRoutine, so a non-null value also means
    /// m_WearBodyList exists.
    /// </summary>
    exSprite    m_CharacterSprite;
    
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CharacterState_Decoparts_Kotatsu(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_Kotatsu)
    {
    }
    
    // 他のステートに遷移する時一回だけ呼ばれる。デストラクタ代わり。
    public override void OnFinished()
    {
        // Both fields are assigned only in DecopartsRoutine, so Finish runs only for a visit that
        // actually started.
        if(kotatsu!= null && param != null)
        {
            kotatsu.Finish(param);
        }

        base.OnFinished();
    }

    Kotatsu.RoutineParam param;
    Kotatsu kotatsu;

    protected override IEnumerator OnDecopartsMoving()
    {
        // Ends the kotatsu side first, then undoes any hiding that _OnSpriteToggle(false) may have
        // left in place.
        if(kotatsu != null)
        {
            kotatsu.Finish(param);
        }
        if(m_CharacterSprite != null)
        {
            m_CharacterSprite.enabled = true;
            //頭パーツがあれば、表示戻し.
            if(character.m_AccessoryManager.CanUnset() && string.IsNullOrEmpty(m_CharacterWearHead) == false )
            { 
                if(character.transform.FindChild(m_CharacterWearHead) != null)
                {
                    character.transform.FindChild(m_CharacterWearHead).gameObject.SetActive(true);
                }
            }
            //体パーツがあれば、表示戻し.
            if(character.m_AccessoryManager.CanUnset() && m_WearBodyList.Count != 0)
            {
                foreach( var wearBody in m_WearBodyList )
                {
                    if(character.transform.FindChild(wearBody) != null)
                    {
                        character.transform.FindChild(wearBody).gameObject.SetActive(true);
                    }
                }
            }
        }
        // The method returns the base enumerator instead of yielding, so everything above runs as
        // soon as it is called, not when the enumerator is stepped.
        return base.OnDecopartsMoving();
    }

    // 「表情・ポーズ等」を無視するか否か.
    bool    HasCharaSpriteDisableFlag()
    {
        // Both kotatsu flags must be true. When either is false, accessories are never recorded,
        // hidden or restored.
        return kotatsu.HasHeadSpriteDisableFlag && kotatsu.IsRascal;
    }

    //対象まわりCSに隠すパーツがあるかどうかのチェック
    void  _OnSpriteCheckCache()
    {
        // Accessories are only recorded when the manager allows unsetting, which the hide and
        // restore code also checks.
        if( HasCharaSpriteDisableFlag() && character.m_AccessoryManager.CanUnset() )
        {
            foreach( var item in character.m_AccessoryManager.GetAccessoryList() )
            {
                // Each active head part overwrites the previous one, so only the last match in the
                // list is kept.
                if( item.gameObject.activeSelf && item.gameObject.name.IndexOf("HEAD") != -1 )//頭に張り付いているパーツ
                {
                    // Replace removes every "CL" in the name, which gives the child name that
                    // FindChild looks up later.
                    m_CharacterWearHead = item.gameObject.name.ToString().Replace("CL", string.Empty);
                }
                // This is a separate check, so a name that contains both HEAD and BODY is stored
                // in both places.
                if( item.gameObject.activeSelf && item.gameObject.name.IndexOf("BODY") != -1 )//胴体に張り付いているパーツ
                {
                    m_WearBodyList.Add( item.gameObject.name.ToString().Replace("CL", string.Empty));
                }
            }
        }
    }
    
    /// <summary>
    /// With the default false the recorded parts are hidden. Passing true shows them again.
    /// </summary>
    void _OnSpriteToggle(bool pVisible = false)
    {
        if( HasCharaSpriteDisableFlag() )
        {
            //頭パーツがあれば、非表示
            if(character.m_AccessoryManager.CanUnset() && string.IsNullOrEmpty(m_CharacterWearHead) == false )
            {
                if(character.transform.FindChild(m_CharacterWearHead) != null)
                {
                    // FindChild is checked for null first, so a recorded name with no matching
                    // child is skipped.
                    character.transform.FindChild(m_CharacterWearHead).gameObject.SetActive(pVisible);
                }
            }
            //体パーツがあれば、非表示
            if(character.m_AccessoryManager.CanUnset() && m_WearBodyList.Count != 0)
            {
                foreach( var wearBody in m_WearBodyList )
                {
                    if(character.transform.FindChild(wearBody) != null)
                    {
                        character.transform.FindChild(wearBody).gameObject.SetActive(pVisible);
                    }
                }
            }
        }
        
    }
    
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        param = (Kotatsu.RoutineParam)param_;
        kotatsu = (Kotatsu)decoparts;
        // Index 1 and index 2 pass different second arguments to IsIntoKotatsu. Any other index
        // never calls IsIntoKotatsu, neither here nor at the end.
        if (param.index == 1)
        {
            kotatsu.IsIntoKotatsu(true, true);
        }
        else if (param.index == 2)
        {
            kotatsu.IsIntoKotatsu(true, false);
        }
        if( HasCharaSpriteDisableFlag() )
        {
            // A fresh list on each run, so names from an earlier visit don't pile up.
            m_WearBodyList = new List<string>();
            if(m_CharacterSprite == null)
            {
                m_CharacterSprite = character.GetComponent<exSprite>();
            }
            _OnSpriteCheckCache();
        }
        KeepGotoNoNormalize(param.sitStartPoint);
        //入口に入る.
        yield return null;

        if (param.actionType == Kotatsu.ActionType.Sit) //座る処理
        {
            // 入る➞座る➞たつ➞出て行く
            SetLookDirection(param.lookPoint);
            PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, param.sitPoint, kotatsu.sittingTime); //座る
            yield return null;
            SetLookDirection(param.lookPoint);
            PlayLoop(CharaAnime.Sit2);
            // Random.Range with floats can return either bound. For example, min 3 and max 6 gives
            // a sit time from 3 to 6 seconds.
            float sitTime = UnityEngine.Random.Range(kotatsu.minSitTime, kotatsu.maxSitTime);
            WaitForSecondWithRequestingAbort(sitTime);
            yield return null;
            SetLookDirection(param.lookPoint);
            PlayAnimeAndMoveAsync(CharaAnime.Situp2, param.sitEndPoint, kotatsu.sittingTime); //立つ
            yield return null;
            // The character stands where it got up, then walks out to the entry point.
            SetPosition(param.sitEndPoint);
            GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
        }
        // 寝転がる
        else if (param.actionType == Kotatsu.ActionType.Lay)
        {
            // Half the time the character ends up facing the entry point. Otherwise it faces away,
            // and only then are the accessories hidden.
            bool front = UnityEngine.Random.value < 0.5f;

            SetLookDirection(param.lookPoint);
            PlayAnimeAndMoveAsync(CharaAnime.Lay, param.layPoint, kotatsu.sittingTime);
            yield return null;
            if (front)
            {
                SetLookDirection(param.entryPoint);
            }

            // 隠れるパターンの時、表示物を隠す
            if( !front && HasCharaSpriteDisableFlag() )
            {
                _OnSpriteToggle(false);
            }

            PlayLoop(CharaAnime.Lay);
            // Lying lasts 1.5 times the sit range. For example, min 3 and max 6 gives 4.5 to 9
            // seconds.
            float sitTime = UnityEngine.Random.Range(kotatsu.minSitTime * 1.5f, kotatsu.maxSitTime * 1.5f);
            WaitForSecondWithRequestingAbort(sitTime);
            yield return null;

            // Shows the parts again under the same condition that hid them, before the character
            // gets up.
            if (!front && HasCharaSpriteDisableFlag() )
            {
                _OnSpriteToggle(true);
            }

            // The Lay animation plays again while the character moves back to the start point, so
            // the exit uses the same pose.
            PlayAnimeAndMoveAsync(CharaAnime.Lay, param.sitStartPoint, kotatsu.sittingTime);
            yield return null;

            GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
        }
        // 相手が眠る
        else if (param.actionType == Kotatsu.ActionType.Sleep)
        {
            // 入る➞寝る➞起きる➞出て行く
            SetLookDirection(param.lookPoint);
            PlayAnimeAndMoveAsync(CharaAnime.SleepBegin, param.sleepPoint, kotatsu.sittingTime);
            yield return null;
            SetLookDirection(param.lookPoint);
            PlayLoop(CharaAnime.Sleeping);
            // Sleeping lasts twice the sit range. For example, min 3 and max 6 gives 6 to 12
            // seconds.
            float sleepTime = UnityEngine.Random.Range(kotatsu.minSitTime * 2, kotatsu.maxSitTime * 2);
            WaitForSecondWithRequestingAbort(sleepTime);
            yield return null;
            SetLookDirection(param.lookPoint);
            PlayAnimeAndMoveAsync(CharaAnime.SleepEnd, param.sitStartPoint, kotatsu.sittingTime); //起きる
            yield return null;
            GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
        }
        // Mirrors the entry call with false, using the same index rule, once the chosen action has
        // finished.
        if (param.index == 1)
        {
            kotatsu.IsIntoKotatsu(false, true);
        }
        else if (param.index == 2)
        {
            kotatsu.IsIntoKotatsu(false, false);
        }
    }
}
