/*
 * Runs a study-table decoration. IsUsable claims a free entry bit and gives the character its
 * entry, the move path and the shared sit point, all turned with the table. PlayAnime cycles
 * bottle and tube objects in BottleAnime and starts each Animation after a stagger, using the
 * "___turn" clip when turned. StopAnime and Finish set m_stopFlag, stop the cycle and reset every
 * object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MagicStudyTable : DecopartsManager {
    public class RoutineParam {
        public Vector3 entryPoint;
        public Vector3[] movePoints;
        public Vector3 sitPoint;
        public int index;
    }

    [SerializeField]
    private Vector3[] m_entryPoints;

    [SerializeField]
    private Vector3[] m_movePoints;

    [SerializeField]
    private Vector3 m_sitPoint;

    [SerializeField]
    private GameObject[] m_pinkBottles;

    [SerializeField]
    private GameObject[] m_blueBottles;

    [SerializeField]
    private GameObject[] m_tubes;

    [SerializeField]
    private Animation[] m_animeObjs;

    private int m_useflag;
    
    /// <summary>
    /// LateAction checks this after its delay, so animations still waiting are dropped once a stop
    /// is requested.
    /// </summary>
    private bool m_stopFlag;

    public override Vector3[] GetEntryPoints () {
        return RevisionTurn (m_entryPoints);
    }

    public override bool IsBusy () {
        return m_useflag != 0;
    }

    public override bool IsAllBusy () {
        // True as soon as any entry is in use, because the first operand already holds whenever
        // the full-mask test could.
        return m_useflag != 0  || m_useflag == ((1 << m_entryPoints.Length) - 1);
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

    }

    public void Finish(int index) {
        // index is the mask from RoutineParam.index; the props stop here even if another entry is
        // still occupied.
        m_useflag &= ~index;

        m_stopFlag = true;
        // BottleAnime is started by name, and only a coroutine started by a string can be stopped
        // by that string.
        StopCoroutine("BottleAnime");
        ResetAnime();
    }

    protected override Param IsUsable (Character chara) {
        Vector3 crPos = chara.transform.localPosition - transform.localPosition;
        for (int i = 0; i < m_entryPoints.Length; i++) {
            Vector3 entryp = RevisionTurn (m_entryPoints[i]);
            int mask = 1 << i;
            if ((m_useflag & mask) != 0) continue;

            Vector3 dif = entryp-crPos;
            if (dif.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;

            RoutineParam rt = new RoutineParam();
            rt.entryPoint = entryp;
            rt.movePoints = RevisionTurn(m_movePoints);
            rt.sitPoint = RevisionTurn(m_sitPoint);
            rt.index = mask;

            m_useflag |= mask;
            return CreateParam (CharacterState.Decoparts_MagicStudyTable, rt);
        }
        return null;
    }

    public void PlayAnime() {
        m_stopFlag = false;
        ResetAnime();
        // Stopping first keeps a single bottle cycle running when PlayAnime is called again.
        StopCoroutine("BottleAnime");
        StartCoroutine("BottleAnime");

        for(int i = 0; i < m_animeObjs.Length; i++) {
            var no = i;
            // Delays are 0.1 s plus 0.3 s per object, e.g. 0.1, 0.4 and 0.7 s for three objects.
            // no copies i so each lambda keeps its own index.
            StartCoroutine(LateAction(no * 0.3f + 0.1f, () => {
                m_animeObjs[no].Play(IsTurned() ? m_animeObjs[no].clip.name + "___turn" : m_animeObjs[no].clip.name);
            }));
        }
    }

    public void StopAnime() {
        m_stopFlag = true;
        StopCoroutine("BottleAnime");
        ResetAnime();
    }

    private IEnumerator LateAction(float _time, System.Action _act) {
        while(_time > 0.0f) {
            _time -= Time.deltaTime;
            yield return null;
        }
        if(m_stopFlag) {
            yield break;
        }

        _act();
    }

    private IEnumerator BottleAnime() {
        int no = 0;
        float[] timeTable = new float[] {
            ENTRY_DISTANCE_LIMIT_SQR, ENTRY_DISTANCE_LIMIT_SQR,
            ENTRY_DISTANCE_LIMIT_SQR, ENTRY_DISTANCE_LIMIT_SQR, ENTRY_DISTANCE_LIMIT_SQR, ENTRY_DISTANCE_LIMIT_SQR, ENTRY_DISTANCE_LIMIT_SQR, ENTRY_DISTANCE_LIMIT_SQR,
        };
        // Eight steps, each lasting ENTRY_DISTANCE_LIMIT_SQR seconds. Pink goes 0,1,2,2,2,2,1,0
        // and blue 0,0,1,2,2,1,0,0, with tube 1 lit throughout; then the cycle wraps.
        while(true) {
            switch(no) {
            case 0: SetAnime(0, 0, 1); break;
            case 1: SetAnime(1, 0, 1); break;
            case 2: SetAnime(2, 1, 1); break;
            case 3: SetAnime(2, 2, 1); break;
            case 4: SetAnime(2, 2, 1); break;
            case 5: SetAnime(2, 1, 1); break;
            case 6: SetAnime(1, 0, 1); break;
            case 7: SetAnime(0, 0, 1); break;
            }
            float timer = timeTable[no];
            while(timer > 0.0f) {
                timer -= Time.deltaTime;
                yield return null;
            }
            no = (no + 1) % timeTable.Length;
        }
    }

    /// <summary>
    /// Shows only the element at each index and hides the rest of its group; an index past the
    /// array hides the whole group.
    /// </summary>
    private void SetAnime(int pinkIdx, int blueIdx, int tubeIdx) {
        for(int i = 0; i < m_pinkBottles.Length; i++) {
            m_pinkBottles[i].SetActive(i == pinkIdx);
        }
        for(int i = 0; i < m_blueBottles.Length; i++) {
            m_blueBottles[i].SetActive(i == blueIdx);
        }
        for(int i = 0; i < m_tubes.Length; i++) {
            m_tubes[i].SetActive(i == tubeIdx);
        }
    }

    private void ResetAnime() {
        // The rest state shows the first object of each group, including tube 0, which the cycle
        // never lights.
        SetAnime(0, 0, 0);
        for(int i = 0; i < m_animeObjs.Length; i++) {
            m_animeObjs[i].Stop();
            m_animeObjs[i].transform.localPosition = new Vector3(0.0f, 0.0f, m_animeObjs[i].transform.localPosition.z);
            m_animeObjs[i].transform.localScale = Vector3.one;
        }
    }
}
