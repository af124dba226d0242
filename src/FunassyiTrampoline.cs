/*
 * Trampoline decoration that takes one character at a time, tracked by a single use flag. IsUsable
 * claims the flag when the character is within range of any turned entry point and passes the
 * entry, exit and jump data to the trampoline state. Finish clears both the use flag and the
 * public Jumping flag, and IsPlayingAnimation reports Jumping.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FunassyiTrampoline : DecopartsManager
{
    public class RoutineParam
    {
        public Vector3[] entryPoint;
        public Vector3[] exitPoint;
        public Vector3 jumpPosition;
    }

    //////////////////////////////////////////////////////////////////////////

    [SerializeField]
    private Vector3[] entryPoint = { new Vector3(1.0f, 0.5f, 0.5f), new Vector3(1.0f, -0.5f, -0.5f), new Vector3(-1.0f, 0.5f, 0.5f), new Vector3(-1.0f, -0.5f, -0.5f) };

    [SerializeField]
    private Vector3 jumpPosition = new Vector3(0.0f, 2.0f, -0.1f);

    [SerializeField]
    public float param1;

    [SerializeField]
    public float param2;

    [SerializeField]
    public float param3;

    [SerializeField]
    public float param4;

    [SerializeField]
    public float param5;
    [SerializeField]
    public float param6;
    [SerializeField]
    private Vector3[] exitPoint;

    /// <summary>
    /// Single occupancy flag; IsBusy and IsAllBusy both return it.
    /// </summary>
    private bool use;
    public bool Jumping = false;
    //	踏まれとき
    [SerializeField]
    protected List<SoundManager.SE> tapSE;
    //	踏む音
    [SerializeField]
    protected List<SoundManager.SE> actionSE;
    //	音再生条件用
    [SerializeField]
    private Renderer objectRenderer;

    /// <summary>
    /// Must run once per admitted character, or IsUsable keeps refusing everyone.
    /// </summary>
    public void Finish()
    {
        use = false;
        Jumping = false;
    }

    // 【入口】
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoint);
    }

    public override bool IsBusy()
    {
        return use;
    }

    public override bool IsAllBusy()
    {
        return use;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // Every entry point is busy or free together, so the index is ignored.
        return IsAllBusy();
    }


    protected override void Awake()
    {
        base.Awake();

        use = false;
    }


    // 【設定】何のアニメを再生しているか
    // 排他制御用
    public override bool IsPlayingAnimation()
    {
        // Reports Jumping rather than occupancy, unlike the other decorations.
        return this.Jumping;
    }

    //	踏まれ時
    public override void TapAction()
    {
        //	トランポリンが鳴るとき
        int AcIndex = UnityEngine.Random.Range(0, tapSE.Count);
        // Int Random.Range excludes its upper bound. tapSE must not be empty.
        SoundManager.GetInstance().Play(tapSE[AcIndex]);
    }
    //	アニメイベ時
    public void PlaySE()
    {
        //	トランポリンが鳴るとき
        //	同タイミング3回の内ランダム一つ再生
        int AcIndex = UnityEngine.Random.Range(0, actionSE.Count);
        //		画面外だったら鳴らさない
        if (objectRenderer.isVisible)
        {
            // Plays only while objectRenderer is visible to a camera.
            SoundManager.GetInstance().Play(actionSE[AcIndex]);
        }
    }

    protected override Param IsUsable(Character chara)
    {
        if (use)
        {
            return null;
        }

        Vector3 local = (chara.transform.localPosition - transform.localPosition);

        // Being in range of any single entry point is enough. Which entry point matched is not
        // passed on.
        foreach (Vector3 p in RevisionTurn(entryPoint))
        {
            // Entry points are compared turned here, while the route receives the raw arrays.
            if ((p - local).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            // The flag is set before the param is built, so a second caller in the same frame is
            // refused.
            use = true;

            RoutineParam Param = new RoutineParam();
            // The route shares these array instances with the component; arrays are references.
            Param.entryPoint = entryPoint;
            Param.exitPoint = exitPoint;
            Param.jumpPosition = jumpPosition;

            return CreateParam<RoutineParam>(CharacterState.Decoparts_FunassyiTrampoline, Param);
        }

        return null;
    }
}
