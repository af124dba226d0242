/*
 * Runs a snowman decoration that switches between a standing snowman and a melted state, with one
 * cat allowed at a time. m_IsMelt starts true, so cats may use it at first, and SnowManCreate
 * brings the snowman back. While the snowman stands, Update counts up to a random melt time, then
 * melts it, draws a new time and may call a free cat over. A tap melts a standing snowman at once.
 * IsUsable accepts a cat only while the snowman is melted and no other cat holds it.
 */
using UnityEngine;

//	スノーマン２
public class SnowMan2 : DecopartsManager {
    [System.Serializable]
    public class Route {
        public Vector3 sitStartPoint;
        public int sitPointIndex;
    }

    [System.Serializable]
    public class RoutineParam {
        public Vector3 entryPoint;          //	エントリーポイント
        public Vector3 actionPoint;           //	スノーマンの雪だるま
    }

    [SerializeField]
    public Vector3[] entryPoints;        //	スノーマンの入り口位置

	[SerializeField]
	public Vector3[] actionPoints;         //	スノーマンの雪だるま

	[SerializeField]
	public GameObject afterGameObject;        //	溶けたときにでてくる銅像・後ろ
	[SerializeField]
	public GameObject beforeGameObject;        //	溶ける前に表示される雪だるま
	

	[SerializeField]
	public int minActionCount = 2; // 動く回数の下限値
	[SerializeField]
	public int maxActionCount = 5; // 動く回数の上限値
	[SerializeField]
	public int minTermCount = 2;        // 立ち止まる回数の下限値
	[SerializeField]
	public int maxTermCount = 5;        // 立ち止まる回数の上限値
	[SerializeField]
	public float minMeltTime = 120; // 銅像の溶ける時間の下限
	[SerializeField]
	public float maxMeltTime = 600; // 銅像の溶ける時間の上限
	[SerializeField]
	public float callWhenMelt = 0.3f; // 溶ける時にアイテムを落とす確率
//---------------------------------------------
	public float m_DeltaTime;			//	経過させる時間
    
    /// <summary>
    /// Drawn between minMeltTime and maxMeltTime, so with the defaults it lies between 120 and 600
    /// seconds.
    /// </summary>
    private float m_MeltTime;       //	溶けるまでの時間

	private bool busy;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return busy;
	}
	
	public override bool IsAllBusy()
	{
		return IsBusy();
	}
	
	public override bool IsPlayingAnimation()
	{
        // Reports playing while a cat holds the snowman or while it stands; these are the same
        // cases in which IsUsable refuses.
        if (IsBusy() || m_IsMelt == false)
        {
            return true;
        }
        return false;
    }
	
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsBusy();
	}
	
	protected override void Awake()
	{
		base.Awake();
        // The first melt time is drawn here; Update draws each later one.
        m_MeltTime = Random.Range(minMeltTime, maxMeltTime);
    }

    protected override void Update()
    {
        base.Update();

        //  スノーマンがあるときだけ
        if (m_IsMelt == false)
        {
            // Time only accumulates while the snowman stands; while it is melted, the counter
            // keeps its value.
            m_DeltaTime += Time.deltaTime;
            if (m_DeltaTime > m_MeltTime)
            {
                SnowManMelt();
                // Reset after melting, so the next build starts a fresh count.
                m_DeltaTime = 0;
                m_MeltTime = Random.Range(minMeltTime, maxMeltTime);
                // With callWhenMelt at 0.3, a melt calls a free cat about three times in ten.
                if (Random.value < callWhenMelt)
                {
                    CatController.GotoFreeCatToDecoparts(objManager, false, 1);
                }
            }
        }
    }

	public void Finish()
	{
		busy = false;
	}

	protected override Param IsUsable(Character chara)
	{
		// The offset itself is turned by RevisionTurn, so it is compared with the raw entryPoints
		// instead of turning each entry point.
		Vector3 entriedCharaPos = RevisionTurn(chara.transform.localPosition - transform.localPosition);

		for (int i=0; i<entryPoints.Length; i++)
		{
			Vector3 entryPoint = entryPoints[i];

			float dif = (entryPoint - entriedCharaPos).sqrMagnitude;
			if (dif > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// Once one cat holds the snowman, every entry point is skipped until Finish is called.
			if (busy)
			{
				continue;
			}

            if (m_IsMelt == false)
            {
                continue;
            }

			busy = true;

			RoutineParam param = new RoutineParam();

			// Points go out converted by TransformPoint, unlike the turned local points that the
			// other decorations return.
			param.entryPoint = TransformPoint(entryPoint);
			param.actionPoint = TransformPoint(actionPoints[i]);

			return CreateParam(CharacterState.Decoparts_SnowMan2, param);
		}

		return null;
	}

    /// <summary>
    /// True means the melted look is shown; it starts true and only SnowManCreate clears it.
    /// </summary>
    public bool m_IsMelt = true;	//　見た目上溶けているかのフラグ

    //  スノーマンを溶かす処理
    public void SnowManMelt()
    {
        if (beforeGameObject != null && afterGameObject != null)
        {
		    // Both objects are enabled so the cross-fade can run: the before object fades out
		    // while the after object fades in.
		    beforeGameObject.SetActive(true);
		    afterGameObject.SetActive(true);
		    beforeGameObject.GetComponent<Animation>().Play("SnowMan2FadeOut");
		    afterGameObject.GetComponent<Animation>().Play("SnowMan2FadeIn");
            m_IsMelt = true;
        }
    }

    //  スノーマンを生成する処理
    public void SnowManCreate()
    {
        if (beforeGameObject != null && afterGameObject != null)
        {
		    beforeGameObject.SetActive(true);
		    afterGameObject.SetActive(true);
		    beforeGameObject.GetComponent<Animation>().Play("SnowMan2FadeIn");
		    afterGameObject.GetComponent<Animation>().Play("SnowMan2FadeOut");
            // Setting this to false starts the melt timer in Update and makes IsUsable refuse
            // cats.
            m_IsMelt = false;
        }
    }

    //  タップされたとき
    public override void TapAction()
    {
        if (m_IsMelt == false)
        {
            SnowManMelt();
        }
    }
}
