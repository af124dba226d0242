/*
 * Runs a magic-shop decoration entered through bit-flagged entry points. All entry points share
 * one node list. IsUsable claims a free entry and hands out its bit; Finish returns it. PlayAnime
 * sets props bobbing once, and they stop when the last user leaves, through Finish or the Update
 * check. m_actionFlag tracks which ActionType steps are in progress, and clearing them can bring
 * the wand back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MagicShop : DecopartsManager {
    public class RoutineParam {
        public Vector3 entryPoint;
        public List<TransNode> nodeList;
        public int useIndex;
    }

    public enum ActionType {
        None = -1,
        Start,
        Magic,
        Pot,
        Shelf,
        Scroll,
        MAX
    }

    [SerializeField]
    private Vector3[] m_entryPoints;

    [SerializeField]
    private List<TransNode> m_nodeList;

    [SerializeField]
    private GameObject m_magicWand;

    [SerializeField]
    private Transform[] m_animeObjs;

    private bool m_isLock;

    private int m_useflag;

    private int m_actionFlag;

    public void SetAction(ActionType _type) {
        // One bit per ActionType; the & 31 keeps the shift inside an int, so None (-1) maps to bit
        // 31.
        m_actionFlag |= 1 << ((int)_type & 31);
    }

    public bool IsAction(ActionType _type) {
        return (m_actionFlag & (1 << (int)_type)) != 0;
    }

    public void ResetAction(ActionType _type) {
        m_actionFlag &= ~(1 << ((int)_type & 31));

        // The wand reappears when the Magic step ends or when no action bit remains.
        if(_type == ActionType.Magic || m_actionFlag == 0) {
            ShowMagicWand(true);
        }
    }

    public override Vector3[] GetEntryPoints () {
        return RevisionTurn (m_entryPoints);
    }

    public override bool IsBusy () {
        return m_useflag != 0;
    }

    public override bool IsAllBusy () {
        // True only when every entry bit is set, e.g. 7 for three entry points.
        return m_useflag != 0 && m_useflag == ((1 << m_entryPoints.Length) - 1);
    }

    public override bool IsBusyByEntryPoint (int index) {
        return (m_useflag & 1<<index) != 0;
    }

    protected override void Awake () {
        base.Awake ();
        m_useflag = 0;
    }

    protected override void Update() {
        base.Update();

        // Catches a lock left on after the last user has gone, then stops the props and shows the
        // wand.
        if(Util.GetBitCount(m_useflag) <= 0 && m_isLock) {
            StopAnime();
            ShowMagicWand(true);
        }
    }

    public void Finish(int index) {
        // index is the mask from RoutineParam.useIndex (e.g. 4 for entry 2), not the entry number.
        m_useflag &= ~index;

        if(Util.GetBitCount(m_useflag) <= 0) {
            StopAnime();
        }
    }

    protected override Param IsUsable (Character chara) {
        Vector3 crPos = chara.transform.localPosition - transform.localPosition;
        for (int i = 0; i < m_entryPoints.Length; i++) {
            Vector3 entryp = RevisionTurn (m_entryPoints[i]);
            int mask = 1 << i;
            if ((m_useflag & mask) != 0) continue;

            // Only x and y decide reach; depth is ignored.
            Vector2 dif = new Vector2(entryp.x-crPos.x, entryp.y-crPos.y);
            if (dif.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;

            RoutineParam rt = new RoutineParam();
            rt.entryPoint = entryp;
            rt.nodeList = m_nodeList;
            rt.useIndex = mask;

            m_useflag |= mask;
            return CreateParam (CharacterState.Decoparts_MagicShop, rt);
        }
        return null;
    }

    public void PlayAnime() {
        // m_isLock makes repeated calls do nothing while the props already move.
        if(m_isLock) {
            return;
        }
        m_isLock = true;

        for(int i = 0; i < m_animeObjs.Length; i++) {
            var index = i;
            // Object i starts after i times ENTRY_DISTANCE_LIMIT_SQR seconds, staggering the
            // props.
            StartCoroutine(LateAction(i * ENTRY_DISTANCE_LIMIT_SQR, m_animeObjs[index].transform));
        }
    }

    public void StopAnime() {
        // While more than one user holds a slot this returns early, leaving the animation running
        // for the others.
        if(Util.GetBitCount(m_useflag) > 1) {
            return;
        }
        m_isLock = false;

        for(int i = 0; i < m_animeObjs.Length; i++) {
            m_animeObjs[i].transform.localPosition = new Vector3(0.0f, 0.0f, m_animeObjs[i].transform.localPosition.z);
            m_animeObjs[i].transform.localScale = Vector3.one;
        }
    }

    public void ShowMagicWand(bool isShow) {
        m_magicWand.SetActive(isShow);
    }

    private IEnumerator LateAction(float timer, Transform target) {
        while(timer > 0.0f) {
            timer -= Time.deltaTime;
            yield return null;
        }
        float t = 0.0f;
        // After each 2-second pause, t climbs 10 per second to π (about 0.31 s). The prop rises up
        // to 0.4 and drops back. Clearing m_isLock ends the loop.
        float wait = 2.0f;
        while(true) {
            if(! m_isLock) {
                yield break;
            }
            if(wait > 0.0f) {
                wait -= Time.deltaTime;
                yield return null;
                continue;
            }

            t += Time.deltaTime * 10.0f;
            if(t > Mathf.PI) {
                t = 0.0f;
                wait = 2.0f;
            }
            target.localPosition = new Vector3(0.0f, Mathf.Sin(t) * 0.4f, target.localPosition.z);
            yield return null;
        }
    }
}
