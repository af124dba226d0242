/*
 * Lets two characters use a shrine, each claiming one bit of m_UseMask. IsUsable takes the first
 * free entry within reach and builds a RoutineParam whose route points go through TransformPoint,
 * tagged with characterIndex. Character states register in m_AssignedCharacter via Assign and
 * Release, so GetPartner can return whoever holds the other slot; Finish clears both the bit and
 * the slot. BGM requests forward to the base PlayBGM and StopBGM, and Update also stops BGM while
 * objManager reports not fixed.
 */
using UnityEngine;
using System;

public class Shrine2 : DecopartsManager
{   
    /// <summary>
    /// Its length sizes m_AssignedCharacter; IsUsable and GetPartner use slots 0 and 1, so at least
    /// two entries are needed.
    /// </summary>
    [SerializeField]
    public Vector3[]                m_EntryPoints;
    [Serializable]
    public class Route
    {
        public Vector3[]        toSitPoints;
        public Vector3          sitPoint;
        public Vector3[]        toExitPoints;
    }

    [SerializeField]
    public Route[]                 m_Routes;
    [SerializeField]
    public Vector3[]               m_ExitPoints;
    [SerializeField]
    private float                  m_SoundLengthSec = 15f;
    [SerializeField]
    private float                  m_MaxWaitTimeSec = 15f;
    [SerializeField]
    private float                  m_WaitActionInterval = 0.5f;

    public class EditorInfo
    {
        public Vector3          EntryPoint;
        public Vector3[]        ToStayPoints;
        public Vector3[]        ToExitPoints;
        public Vector3          StayPoint;
        public Vector3          ExitPoint;
    }

    public class RoutineParam
    {
        public int      useMask;                    //使用座標

        public int                      characterIndex;

        public Vector3                  entryPoint;
        public Vector3[]                toSitPoints;
        public Vector3                  sitPoint;
        public Vector3[]                toExitPoints;
        public Vector3                  exitPoint;

        public float 					sitTimeSec;
        public float                    maxWaitTimeSec;
        public float                    waitActionInterval;
    }

    private CharacterState_Decoparts_Shrine2[]	m_AssignedCharacter;
    private int                 m_UseMask;
    /// <summary>
    /// Slot count; the full mask (3) and GetPartner's 1 - index both assume two.
    /// </summary>
    private static int MAX_DRARIVAN_COUNT                 = 2;

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoints);
    }

    public override bool IsBusy()
    {
        return m_UseMask != 0;
    }

    public override bool IsAllBusy()
    {
        int     mask = ((1 << MAX_DRARIVAN_COUNT) - 1);
        return (m_UseMask & mask) == mask;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return (m_UseMask & (1 << entryPointIndex)) != 0;
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    /// <summary>
    /// index is the characterIndex from RoutineParam; the slot is emptied even if another character
    /// holds it.
    /// </summary>
    public void Finish(int useMask, int index)
    {
        m_UseMask &= ~useMask;
        m_AssignedCharacter[index] = null;
    }

    protected override void Awake()
    {
        base.Awake();
        m_AssignedCharacter = new CharacterState_Decoparts_Shrine2[m_EntryPoints.Length];
        m_UseMask = 0;
    }

    protected override void Update()
    {
        base.Update();

        //回収された場合などにObjectが非アクティブになった場合に消す
        if(objManager != null && !objManager.IsFixed())
        {
            // Called every frame while objManager reports the object not fixed.
            StopBGM();
        }
    }

    public void Assign(CharacterState_Decoparts_Shrine2 chara, Shrine2.RoutineParam param)
    {
        m_AssignedCharacter[param.characterIndex] = chara;
    }

    public void Release(CharacterState_Decoparts_Shrine2 chara, Shrine2.RoutineParam param)
    {
        // Clears only if this same character still holds the slot, so a later occupant stays.
        if(m_AssignedCharacter[param.characterIndex] == chara)
        {
            m_AssignedCharacter[param.characterIndex] = null;
        }
    }

	public CharacterState_Decoparts_Shrine2 GetPartner(Shrine2.RoutineParam param)
    {
        // Null when the other slot is empty.
        return m_AssignedCharacter[1 - param.characterIndex];//1 but not 0 means the partner of what i'm doing.
    }

    public void RequestPlayBGM()
    {
        PlayBGM(true);
    }

    public void RequestStopBGM()
    {
        StopBGM();
    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // chara のこのGameObjectに対する相対位置
        Vector3     cpos = chara.transform.localPosition - transform.localPosition;

        // エントリーポイントを走査
        for (int i = 0; i < MAX_DRARIVAN_COUNT; ++i)
        {
            //先約があった場合も除外
            if (IsBusyByEntryPoint(i))
            {
                continue;
            }

            Vector3 entryPoint = (RevisionTurn(m_EntryPoints[i]));

            // エントリ可能距離内か確認
            if ((entryPoint - cpos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            RoutineParam param = new RoutineParam();

            // The distance test used RevisionTurn; every point handed to the character instead
            // goes through TransformPoint from the serialized values.
            param.entryPoint = TransformPoint(m_EntryPoints[i]);

            // m_Routes and m_ExitPoints must have at least MAX_DRARIVAN_COUNT entries, matched by
            // index to the entry points.
            param.toSitPoints = TransformPoint(m_Routes[i].toSitPoints);
            param.sitPoint = TransformPoint(m_Routes[i].sitPoint);
            param.toExitPoints = TransformPoint(m_Routes[i].toExitPoints);

            param.exitPoint = TransformPoint(m_ExitPoints[i]);

            // The sit duration equals the sound length.
            param.sitTimeSec = m_SoundLengthSec;
            param.maxWaitTimeSec = m_MaxWaitTimeSec;
            param.waitActionInterval = m_WaitActionInterval;
            param.characterIndex = i;
            param.useMask = (1 << i);

            m_UseMask |= param.useMask;

            return CreateParam(CharacterState.Decoparts_Shrine2, param);
        }
        return null;
    }

    public void PlayTapAnimation()
    {
        // Starts only when nothing is playing; with the default play mode the second Play stops
        // the first on the same layer, so DecopartsTap2 ends up playing when both clips exist.
        if(!IsAnimating())
        {
            if(GetComponent<Animation>().GetClip("DecopartsTap") != null)
            {
                GetComponent<Animation>().Play("DecopartsTap");
            }
            if(GetComponent<Animation>().GetClip("DecopartsTap2") != null)
            {
                GetComponent<Animation>().Play("DecopartsTap2");
            }
        }
    }

    public bool IsAnimating()
    {
        return GetComponent<Animation>().isPlaying;
    }

}
