/*
 * Runs a slide that several cats can use at once, up to maxUseCount. The serialized param holds
 * the slide's routes in local space. IsUsable deep-clones it, converts every route point with
 * TransformPoint, raises the use count and numbers the cat, and Finish lowers the count again.
 * TrySetSemaphore lets one cat at a time claim the slide, and the claim lingers for two seconds
 * after release.
 */
using UnityEngine;
using System.Collections;


//	ネコを滑らせるコンポーネント
public class SnowSlide2 : DecopartsManager {
    /// <summary>
    /// The trailing numbers are the enum's underlying values, from 0 to 4.
    /// </summary>
    public enum MoveType {
        Running,                // 走る  0
        Walk,                   // 歩く	  1
        Jump,                   // 跳躍 2
        Slide,                  // 滑る	3
        Tumble,                 // 滑り台から落ちる 4
    }

    [System.Serializable]
    public class Route :System.ICloneable {
        public Vector3 p;               //　ポイント
        public bool  front;             //	このポイントを表とするかどうか
        public MoveType moveType;       //	娘の動き
        public float   slideSpeed;      //	滑るときのスピード
		public bool end;                //	この点で終了
		public bool reversePoint;		//	リバースする可能性のある追加経由点
		public bool reverseSuccess;	    //	反転する/しない
        public bool reverseLR;		    //	左か右か？
		public float charaRotate;	    //	キャラを回転させるボーンのＹ回転
		public float runningSpeed = 1.0f;	//ダッシュアニメのスピードをズラす為に追加

        /// <summary>
        /// A field-by-field copy is enough because every Route field is a value type.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
    [System.Serializable]
	public class RoutineParam : System.ICloneable {
		public Route[] routes;              //	移動経路
        public Route[] slide;               //	リバースがあったときの用の移動経路配列
        public Route[] jumpPath1;           // リバースがあったときの用の移動経路配列
        public Route[] jumpPath2;           // リバースがあったときの用の移動経路配列
        public Route[] reverse;             // リバースがあったときの用の移動経路配列
        public Route[] reverse2;            // リバースがあったときの用の移動経路配列
        public int index;                   // 何個中か

        /// <summary>
        /// Throws a NullReferenceException on a null array, so all six arrays of the template must
        /// be set.
        /// </summary>
        static Route[] RoutesClone(Route[] routes)
        {
            Route[] ret = new Route[routes.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = (Route)routes[i].Clone();
            }
            return ret;
        }

        public object Clone()
        {
            // A plain memberwise copy would share the arrays with the template, so each array is
            // replaced with fresh Route copies; that lets _NormalizeRoutes rewrite points without
            // touching param.
            RoutineParam ret = (RoutineParam)MemberwiseClone();
            ret.routes = RoutesClone(routes);
            ret.slide = RoutesClone(slide);
            ret.jumpPath1 = RoutesClone(jumpPath1);
            ret.jumpPath2 = RoutesClone(jumpPath2);
            ret.reverse = RoutesClone(reverse);
            ret.reverse2 = RoutesClone(reverse2);
            return ret;
        }
	}

	private bool busy;		//	滑り台が起動中か
	/// <summary>
	/// Number of cats currently on the slide; IsUsable raises it and Finish lowers it.
	/// </summary>
	private int useCount;	//	現在滑っている娘の数

	public Vector3 entryPoint;		//	ネコが滑り台に登る入り口
	public Vector3 sitdownOffset;	//	座るときにどれだけ高さを出すか
	public float sitdownTime;		//	座るのにかかる時間
	public Vector3 tumbleOffset;	//	こけるときにどれだけ高さを出すか
	public float tumbleTime;		//	こけるのにかかる時間

	public int maxUseCount;         //	同時に何人が滑るか (付属のデータが配列だと超複雑になるのでint２つとしました)

	[SerializeField]
	public RoutineParam param;		//	スロープのパラメータ

    public float jumpSpeed = 7.2f;  // ジャンプ・スピード
    public float slideSpeed = 4.2f; // スライド・スピード
    public float endParsent = 30;   // 滑っている途中で楽しくなくなって下で止まる確率
    public float waitTimeOnTop = 0.5f;  // 滑るまで待つ時間
    public float reverseParsent = 100; // 反転する確率
    public float slideParsent = 85;    // スライドする確率
    public float jumpPath1Parsent = 2.5f; // 途中でジャンプする確率
    public float jumpPath2Parsent = 2.5f; // 途中でジャンプする確率2
    /// <summary>
    /// Claim flag for TrySetSemaphore; it is cleared two seconds after a release.
    /// </summary>
    bool semaphore;   // 片側から滑っている間
    public Vector3 baseOffset = new Vector3(0, 0, 0.012f); // 滑っている間、右の列を0.012だけ+Z方向にずらす


    void _NormalizeRoutes(Route[] routes)
    {
        for (int j = 0; j < routes.Length; j++)
        {
            // Overwrites each point in place, so it must only run on a cloned param; run on param
            // itself, it would transform the stored points again on every use.
            routes[j].p = TransformPoint(routes[j].p);
        }
    }

    public override Vector3[] GetEntryPoints()
    {
        return new Vector3[] { RevisionTurn(entryPoint) };
    }

    public override bool IsBusy()
    {
        // With maxUseCount set to 2, the slide is busy once two cats are on it.
        return (useCount >= maxUseCount);
    }

    public override bool IsAllBusy()
    {
        return IsBusy();
    }

    public override bool IsPlayingAnimation()
    {
        return IsBusy();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return IsBusy();
    }

    protected override void Awake()
    {
        base.Awake();
        semaphore = false;
    }

    public void Finish()
    {
        // Each cat that IsUsable accepted must call this once to free its place.
        useCount--;
        busy = false;
    }

    protected override Param IsUsable(Character chara)
    {
		if (IsBusy())
		{
			return null;
		}

		Vector3 entriedCharaPos = chara.transform.localPosition - transform.localPosition;
        // The slide has a single entry point, which is turned by RevisionTurn and checked against
        // the cat's offset from the slide.
        Vector3 sliderEntryPoint = RevisionTurn(entryPoint);

		float dif = (sliderEntryPoint - entriedCharaPos).sqrMagnitude;
		if (dif > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
        }

        RoutineParam par = (RoutineParam)param.Clone();

        _NormalizeRoutes(par.routes);
        _NormalizeRoutes(par.slide);
        _NormalizeRoutes(par.jumpPath1);
        _NormalizeRoutes(par.jumpPath2);
        _NormalizeRoutes(par.reverse);
        _NormalizeRoutes(par.reverse2);

        useCount++;
        // index is taken after the increment, so the first cat gets 1 and the second gets 2,
        // giving each cat's place among those sliding.
        par.index = useCount;

		return CreateParam(CharacterState.Decoparts_SnowSlide2, par);
	}

    public bool TrySetSemaphore(bool acquire = true)
    {
        if (!acquire)
        {
            // Release returns true at once, but the flag stays set until DelayReset finishes two
            // seconds later, so any acquire in that window fails; the coroutine is started by
            // name, so the string must match DelayReset.
            StartCoroutine("DelayReset");
            return true;
        }
        if (semaphore == false)
        {
            semaphore = true;
            return true;
        }
        return false;
    }

    IEnumerator DelayReset()
    {
        yield return new WaitForSeconds(2);
        semaphore = false;
    }
}
