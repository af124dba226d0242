/*
 * Drives a small sports prop that one or more characters use through entry points;
 * m_TargetDecoType selects the kind of prop. IsUsable claims the first free entry point within
 * reach by setting its bit in used, and hands the character a RoutineParam of turned points and
 * timings read from parallel per-entry arrays. Finish clears the bit and, for a flagpole, puts the
 * flags back. Flagpole props also raise a flag through the FlagMove coroutine, and props with a
 * door keep it open while any open request is outstanding.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スポーツデコパーツ：小（入場口位置および座標用）
/// </summary>
public class SportsSmallDeco1 : DecopartsManager
{
    [SerializeField]
    private DECOTYPE m_TargetDecoType;
    public enum DECOTYPE
    {
            FLAGPOLE,
            PLATFORM,
            TOBIBAKO,
            GYMNASTICMAT,
            SEVEN_DRARIVAN,  // 7ねこ体操用飛び箱
            SREFRIGE_RATOR, // シークレットレア冷蔵庫
    };


    /// <summary>
    /// 演出中キャラ管理パラメータ
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 middlePoint;
        public Vector3 actionPoint;
        public Vector3 exitPoint;
        public Vector3 sitPoint;
        public float actionTime;
        public float actionStartTiming;
        public int useFlag;
        public float minActionTime;
        public float maxActionTime;
        public float poseProbability;
        public Vector3 jumpOffset;
    }

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_SportsSmallDeco1;

    [SerializeField]
    public Vector3 sleepStartOffset;
		
    /// <summary>
    /// entryPoints sets the slot count. middlePoints, actionPoints, sitTimes and sitStartTimings
    /// are read at the same index and need at least as many entries, as do exitPoints and sitPoints
    /// for TOBIBAKO and GYMNASTICMAT props.
    /// </summary>
    [SerializeField]
    private Vector3[] entryPoints;

    [SerializeField]
    private Vector3[] middlePoints;

    [SerializeField]
    private Vector3[] actionPoints;

    [SerializeField]
    private float[] sitTimes;

    [SerializeField]
    private float[] sitStartTimings;

    [SerializeField]
    public float waitTimeOnTop = 0.5f;

    [SerializeField]
    public float minActionTime = 5.0f;

    [SerializeField]
    public float maxActionTime = 10.0f;

    [SerializeField]
    private bool simultaneousUse;

    [SerializeField]
    private Vector3 jumpOffset;

    [SerializeField]
    private float poseProbability = 0.1f;

    [SerializeField]
    protected List<SoundManager.SE> tapSE;
    [SerializeField]
    protected List<SoundManager.SE> actionSE;

    [SerializeField]
    private float tobibakoPercent = 50.0f;

    [SerializeField]
    private float matPercent = 50.0f;

    [SerializeField]
    public float thresholdPointReachTime = 0.6f;

    private int used;

    [SerializeField]
    private FlagPole[] m_FlagPole;

    [SerializeField]
    private float flagMoveTime;

    public bool Playing { get; set; }

    [SerializeField]
    private Vector3[] exitPoints;

    [SerializeField]
    private Vector3[] sitPoints;

    [SerializeField]
    public Vector3 sitOffset;

    [SerializeField]
    public Vector3 tumbleOffset;

    [SerializeField]
    private GameObject m_DoorOpenObject = null;
    [SerializeField]
    private GameObject m_DoorCloseObject = null;
    /// <summary>
    /// Number of OpenDoor calls not yet matched by CloseDoor; the door closes only when this
    /// returns to zero.
    /// </summary>
    [SerializeField]
    private int m_OpenDoorRequestCount = 0;

    public DECOTYPE TargetDecoType
    {
        get
        {
            return m_TargetDecoType;
        }
    }

    [System.Serializable]
    public class FlagPole
    {
        public GameObject flags;
        public Vector3 startPosition;
        public Vector3 endPosition;
        public float speed;

        public float reversePer;
    }
    
    public bool FlagReverse { get; set; }


    /// <summary>
    /// エントリーポイント配列取得
    /// </summary>
    /// <returns></returns>
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    /// <summary>
    /// 使われている
    /// </summary>
    /// <returns></returns>
    public override bool IsBusy()
    {
        //使われてる！
        return (used != 0);
    }

    /// <summary>
    /// すべて使用中かどうかを確認する
    /// </summary>
    /// <returns></returns>
    public override bool IsAllBusy()
    {
        // Without simultaneous use, one character fills the prop. With it, every entry bit must be
        // set; for example, three entry points need used == 0b111 (7).
        return ((!simultaneousUse && used != 0) || (simultaneousUse && used == (1 << entryPoints.Length) - 1));
    }

    public override bool IsPlayingAnimation()
    {
        return (simultaneousUse) ? IsAllBusy() : IsBusy();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        if (simultaneousUse)
        {
            // The per-entry check applies only with simultaneous use; otherwise any use blocks
            // every entry.
            return ((1 << entryPointIndex & used) != 0);
        }
        else
        {
            return (used != 0);
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        used = 0;
        Playing = false;

        // Shows the front flag and records each flag's scene position as the start position that
        // _ResetFlag restores.
        if (CanDecoFlag())
        {
            FlagReverse = false;
            _FlagDisplay();

            for (int i = 0; i < m_FlagPole.Length; i++)
            {
                m_FlagPole[i].startPosition = m_FlagPole[i].flags.transform.localPosition;
            }
        }
    }

    /// <summary>
    /// タップ時
    /// </summary>
    public override void TapAction()
    {
        // Plays one sound picked at random from the list; an empty list plays nothing.
        if (tapSE.Count > 0)
        {
            int rand = Random.Range(0, tapSE.Count);
            EL_Singleton<SoundManager>.GetInstance().Play(tapSE[rand]);
        }
    }

	public void PlaySE()
	{
        // Same random pick as TapAction, drawn from actionSE.
        if (actionSE.Count > 0)
        {
            int rand = Random.Range(0, actionSE.Count);
            EL_Singleton<SoundManager>.GetInstance().Play(actionSE[rand]);
        }
	}

    /// <summary>
    /// 終了処理
    /// </summary>
    /// <param name="useFlag">処理に使われたフラグ</param>
    public void Finish(int useFlag)
    {
        // Clears this character's bit, returns flagpole flags to the front flag at its start
        // position, and sets Playing to false.
        used &= ~useFlag;
        if (CanDecoFlag())
        {
            FlagDisplayOnReset();
        }
        Playing = false;
    }

    /// <summary>
    /// ドアを開き、開閉カウントを足す
    /// </summary>
    public void OpenDoor()
    {
        // The count grows only when both door objects are assigned, so an unassigned door never
        // opens.
        if (m_DoorCloseObject != null && m_DoorOpenObject != null)
        {
            m_DoorCloseObject.SetActive(false);
            m_DoorOpenObject.SetActive(true);
            m_OpenDoorRequestCount++;
        }
    }

    /// <summary>
    /// ドアを開いたカウントを引き、カウントが０になったら閉じる
    /// </summary>
    public void CloseDoor()
    {
        // Each close cancels one open, and the door is shown closed only when the count reaches
        // exactly zero; for example, two opens need two closes.
        m_OpenDoorRequestCount--;
        if (m_OpenDoorRequestCount == 0)
        {
            if (m_DoorCloseObject != null && m_DoorOpenObject != null)
            {
                m_DoorCloseObject.SetActive(true);
                m_DoorOpenObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// ドアを強制開閉する
    /// </summary>
    public void ResetDoor()
    {
        // Forces the closed look and zeroes the count, for the SREFRIGE_RATOR prop only.
        if (m_DoorCloseObject != null && m_DoorOpenObject != null
            && CanDecoRator())
        {
            m_OpenDoorRequestCount = 0;
            m_DoorCloseObject.SetActive(true);
            m_DoorOpenObject.SetActive(false);
        }
    }

    private bool CanDecoFlag()
    {
        // Flag features need the FLAGPOLE type and at least one pole.
        return (this.TargetDecoType == DECOTYPE.FLAGPOLE) && m_FlagPole.Length != 0;
    }

    private bool CanDecoRator()
    {
        return this.TargetDecoType == DECOTYPE.SREFRIGE_RATOR;
    }

    /// <summary>
    /// 自分のオブジェクトから旗を取る
    /// </summary>
    private FlagPole GetCurrentFlag()
    {
        FlagPole flag = null;
        // The reversed flag is index 1, so reversing needs at least two poles.
        if (!FlagReverse)
        {
            flag = m_FlagPole[0];
        }
        else
        {
            flag = m_FlagPole[1];
        }

        return flag;
    }


    /// <summary>
    /// FLagReverseがfalseなら表、trueなら裏をアクティブにする
    /// </summary>
    private void _FlagDisplay()
    {
        if (CanDecoFlag())
        {
            //その時の値によって表示する旗を切り替える
            int isReverse = (FlagReverse == true) ? 1 : 0;

            for (int i = 0; i < m_FlagPole.Length; i++)
            {
                if (isReverse == i)
                {
                    m_FlagPole[i].flags.SetActive(true);
                }
                else
                {
                    m_FlagPole[i].flags.SetActive(false);
                }
            }
        }

    }

    /// <summary>
    /// 演出終了時に各フラグやフラグの表示アクティブ状態をリセットする
    /// </summary>
    public void FlagDisplayOnReset()
    {
        FlagReverse = false;
        _FlagDisplay();
        _ResetFlag();
    }

    /// <summary>
    /// フラグ移動演出メソッド（上昇演出のみ）
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public IEnumerator FlagMove(float time, System.Action callback = null)
    {
        if (CanDecoFlag())
        {
            FlagPole pFlag =  GetCurrentFlag();
            _FlagDisplay();

            float t = 0;
            float _t = time;

            while (t < time)
            {
                //フラグの座標をスタート地点からゴール地点まで動かす。
                t += Time.deltaTime;
                // Each frame moves the flag toward endPosition with factor (t / time) * speed.
                // Vector3.Lerp clamps the factor to 1, so with speed 2 and time 1 the flag sits at
                // endPosition from 0.5 s on. The loop still runs for the full time.
                pFlag.flags.transform.localPosition = (Vector3.Lerp(pFlag.flags.transform.localPosition, pFlag.endPosition, (t / _t) * pFlag.speed));

                yield return null;
            }

            //演出を動かした後の処理用コールバック
            if (callback != null)
            {
                // The callback runs after the full time, and not at all when the prop is not a
                // flagpole.
                callback();
            }
            yield return null;
        }
    }

    /// <summary>
    /// フラグ座標を初期化する
    /// </summary>
    private void _ResetFlag()
    {
        for (int i = 0; i < m_FlagPole.Length; i++)
        {
            m_FlagPole[i].flags.transform.localPosition = m_FlagPole[i].startPosition;
        }
    }

    public bool CanJumpTobibako()
    {
        // Integer draw 0..99 compared above the percent, so with the default of 50 only 51..99
        // pass, 49 times in 100. CanTumbleMat works the same way with matPercent.
        return Random.Range( 0, 100 ) > tobibakoPercent;
    }

    public bool CanTumbleMat()
    {
        return Random.Range( 0, 100 ) > matPercent;
    }

    protected override Param IsUsable(Character chara)
    {
        // Rejects only when the prop is full and Playing is set at the same time.
        if (IsAllBusy() && Playing)
        {
            return null;
        }

        Vector3 charaPosition = chara.transform.localPosition - this.transform.localPosition;

        for (int i = 0; i < entryPoints.Length; i++)
        {
            Vector3 entryPoint = RevisionTurn(entryPoints[i]);
            int useFlag = 1 << i;
            if ((useFlag & used) != 0)
            {
                continue;
            }

            // Takes the lowest-numbered free entry point within ENTRY_DISTANCE_LIMIT_SQR of the
            // character, measured relative to this prop's position.
            if ((entryPoint - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            used |= useFlag;
            RoutineParam pParam = new RoutineParam();
            pParam.entryPoint = RevisionTurn(entryPoints[i]);
            pParam.middlePoint = RevisionTurn(middlePoints[i]);
            pParam.actionPoint = RevisionTurn(actionPoints[i]);
            // Exit and sit points are read only for TOBIBAKO and GYMNASTICMAT; other types leave
            // them at zero.
            if (this.TargetDecoType == DECOTYPE.TOBIBAKO || this.TargetDecoType == DECOTYPE.GYMNASTICMAT)
            {
                pParam.exitPoint = RevisionTurn(exitPoints[i]);
                pParam.sitPoint = RevisionTurn(sitPoints[i]);
            }
            pParam.actionTime = sitTimes[i];
            pParam.actionStartTiming = sitStartTimings[i];
            pParam.useFlag = useFlag;
            pParam.minActionTime = minActionTime;
            pParam.maxActionTime = maxActionTime;
            pParam.poseProbability = poseProbability;
            pParam.jumpOffset = jumpOffset;
            return CreateParam(changeState, pParam);
        }

        return null;
    }
}
