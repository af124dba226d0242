/*
 * Lets characters take one of several configured routes around a tree, with each route open to one
 * character at a time. IsUsable finds the first free route whose turned entry point is within
 * ENTRY_DISTANCE_LIMIT_SQR of the character. It marks that route in isEntry, raises enteringCount
 * and passes CreateParam a RoutineParam holding the turned action and exit points. Finish(index)
 * releases one route and Finish() releases all of them. A tap also starts a short burst from a
 * randomly chosen leaf emitter, and OnMove switches all the emitters off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HugeTree : DecopartsManager
{
	public enum ActionType{
		SIT_UNDER_TREE = 0,
		SIT_TOP_TREE,
		JUMP_TOP_TREE,
		RUNNING,
		SING,
		END,
	}

	[SerializeField]
	public float m_BGMTimeLength;

    [System.Serializable]
    public class ActionRoute
    {
        public Vector3 entryPoint;              //アクション開始地点
        public List<Vector3> actionPoint;       //アクションの座標情報
        public Vector3 exitPoint;               //アクション終了地点
    }

    public class RoutineParam
    {
        public int                  entryIndex;     //どのルートで開始するのか
        public Vector3              entryPoint;     //開始開始地点
        public List<Vector3>        actionPoint;    //アクションの座標情報
        public Vector3              exitPoint;      //アクション終了地点
    }

    [SerializeField]
    private List<ActionRoute> actionRoute;

    [SerializeField]    ParticleEmitter[] m_LeafParticleLists;

    /// <summary>
    /// One flag per route, filled in Awake, so IsBusyByEntryPoint and Finish(index) expect indices
    /// below actionRoute.Count.
    /// </summary>
    private List<bool> isEntry = new List<bool>();

    /// <summary>
    /// Serialized, but Awake resets it to 0; it counts claimed routes and has to stay in step with
    /// the true flags in isEntry.
    /// </summary>
    [SerializeField]
    private int enteringCount;

    public float m_ActionTimeJumpStone = 1.0f;

    //開始座標を発見
    public override Vector3[] GetEntryPoints()
    {
        List<Vector3> entryPoints = new List<Vector3>();
        foreach (var route in actionRoute)
        {
            entryPoints.Add(route.entryPoint);
        }
        return RevisionTurn(entryPoints.ToArray());
    }

    //行動ルートを抽出
    public List<Vector3>[] GetActionPoints()
    {
        List<List<Vector3>> actionPoints = new List<List<Vector3>>();
        foreach (var route in actionRoute)
        {
            actionPoints.Add(RevisionTurn(route.actionPoint));
        }

        return actionPoints.ToArray();
    }

    public override bool IsBusy()
    {
        return enteringCount > 0;
    }

    public override bool IsAllBusy()
    {
        return enteringCount >= actionRoute.Count;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return isEntry[entryPointIndex];
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    public void Finish()
    {
        enteringCount = 0;
        for (int i = 0; i < actionRoute.Count; i++)
        {
            isEntry[i] = false;
        }
    }

    public void Finish(int index)
    {
        // The count drops on every call whatever the flag held, so the index passed in has to be
        // one that IsUsable claimed.
        enteringCount--;
        isEntry[index] = false;
    }

	protected override void Awake() {
		base.Awake();
        enteringCount = 0;
        for (int i = 0; i < actionRoute.Count; i++)
        {
            isEntry.Add(false);
        }
	}

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        if (IsAllBusy()) return null;

        // アクションルート毎に空きをみていく
        var charaPoint = chara.transform.localPosition - transform.localPosition;
        for (int i = 0; i < actionRoute.Count; i++)
        {
            if (isEntry[i])
                continue;

            //Entry
            var entryPoint = GetEntryPoints()[i];
            var useRoute = actionRoute[i].actionPoint;
            var exitPoint = actionRoute[i].exitPoint;

            // Check request point
            var validLen = entryPoint - charaPoint;
            // Both the character offset and the entry point are relative to the tree; a route that
            // is too far away is skipped rather than ending the search, so a later, nearer route
            // can still be chosen.
            if (validLen.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
                continue;

            // The route is claimed before the param is built, so the next call already sees it as
            // busy.
            isEntry[i] = true;

            //支度
            var param = new RoutineParam();
            param.entryIndex = i;
            param.entryPoint = entryPoint;

            List<Vector3> actionPoints = new List<Vector3>();

            for (int j = 0; j < useRoute.Count; j++)
            {
                actionPoints.Add(RevisionTurn(useRoute[j]));
            }

            param.actionPoint = actionPoints;
            // Like the entry and action points, the exit point is mirrored when the tree is turned.
            param.exitPoint = RevisionTurn(exitPoint);

            enteringCount++;

            return CreateParam(CharacterState.Decoparts_HugeTree, param);
        }

        return null;
    }

	public bool IsAnimating() {
		return GetComponent<Animation>().isPlaying;
	}

    public void ReqPlayBGM()
    {
        PlayBGM(true);
    }

    public void ReqStopBGM()
    {
        StopBGM();
    }
	public override void TapAction(){
		base.TapAction();
		_LeafParticle ();
	}
    public void OnMove(){
        // Switches off every leaf emitter at once, including any whose ParticleWait has not
        // finished yet; that coroutine later sets emit to false again.
        if(m_LeafParticleLists != null && m_LeafParticleLists.Length > 0){
            foreach(ParticleEmitter e in m_LeafParticleLists)
            {
                e.emit = false;
            }
        }
    }
    private void _LeafParticle(){
        if(m_LeafParticleLists != null && m_LeafParticleLists.Length > 0){
            // Picks one emitter at random; if that emitter is already emitting, the tap starts
            // nothing new.
            int particleIndex = Random.Range(0, m_LeafParticleLists.Length);
            ParticleEmitter particle = m_LeafParticleLists [particleIndex];
            if (!particle.emit) {
                particle.emit = true;
                // The int overload of Random.Range excludes its upper bound, so the burst lasts 1,
                // 2 or 3 seconds before ParticleWait switches it off.
                StartCoroutine (ParticleWait(particle,Random.Range(1,4)));
            }
        }
    }

    private IEnumerator ParticleWait(ParticleEmitter particle,float time){
        yield return new WaitForSeconds (time);
        particle.emit = false;
    }
}
