/*
 * Runs a single-entry tree house: IsUsable admits characters near the entry until m_EnteringCount
 * reaches m_MaxEnteringCount, and Finish lowers the count. The one door is reference-counted, a
 * lock counter gates the tap animation, and a static list of live houses feeds GetRandomDecoHouse.
 * Tapping launches the first few fruit tips. Each tip flies along a Bezier2 arc to its bounce
 * point, spins, fades out, then regrows at home, and its jumped flag blocks a relaunch until that
 * cycle ends. Awake records each tip's home and mirrored positions so the tips follow IsTurned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Random = UnityEngine.Random;

public class FruitsTreeHouse : DecopartsManager 
{
    /// <summary>
    /// defaultPosition is overwritten in Awake from the tip's scene position. flippedPosition and
    /// flipBouncePosition are derived there by negating x.
    /// </summary>
    [System.Serializable]
    public class FruitsTip
    {
        public GameObject tips;
        public Vector3 defaultPosition;
        public Vector3 flippedPosition;
        public Vector3 bouncePosition;
        public Vector3 flipBouncePosition;
        public Vector3 bezierOffset;
        public float bounceTime = 2f;
        /// <summary>
        /// True from launch until the regrow in _WaitOnFruitsTips finishes.
        /// </summary>
        public bool jumped;
    }

	// 変更ステート
	[SerializeField]
	protected CharacterState changeState = CharacterState.Decoparts_FruitsTreeHouse;

	// 入り口の座標
	[SerializeField]
	protected Vector3 m_EntryPoint;
	// 入口から内部に入る座標
	[SerializeField]
	protected Vector3 m_ThresholdPoint;
	// 滞在位置の座標
	[SerializeField]
	protected Vector3 m_StayPoint;

	// ドアが閉じている状態のオブジェクトを指定してください
	[SerializeField]
	protected GameObject m_CloseDoorObject;
	// ドアが空いている状態のオブジェクトを指定してください
	[SerializeField]
	protected GameObject m_OpenDoorObject;

	/// <summary>
	/// 入る際の座標に移動するのに必要な秒数
	/// </summary>
	[SerializeField]
	protected float m_ThresholdPointReachTime = 0.8f;
	/// <summary>
	/// 滞在する座標に行くまでの秒数
	/// </summary>
	[SerializeField]
	protected float m_StayPointReachTime = 0.8f;
	/// <summary>
	/// 滞在中のアニメーションの再生時間（全て再生する時間を指定してください）
	/// </summary>
	[SerializeField]
	protected float m_StayAnimTime = 0.8f;

    /// <summary>
    /// Splits the tip life: wait a quarter, fade over a half, then regrow over a half. With 6 this
    /// gives 1.5 s, 3 s and 3 s.
    /// </summary>
    [SerializeField]
    private float m_TipsAliveAtTime = 6f;

	/// <summary>
	/// 同時に何キャラを入場させるか指定してください
	/// </summary>
	[SerializeField]
	protected int m_MaxEnteringCount = 2;

	/// <summary>
	/// 最小滞在数
	/// </summary>
	[SerializeField]
	protected int m_MinStayCount = 3;
	/// <summary>
	/// 最大滞在数
	/// </summary>
	[SerializeField]
	protected int m_MaxStayCount = 5;

	/// <summary>
	/// 滞在時間を超え退場する際に必要なインターバル
	/// </summary>
	[SerializeField]
	protected float m_ExitRoomInterval = 1f;

	/// <summary>
	/// 入場しているキャラクター数
	/// </summary>
	protected int m_EnteringCount = 0;
	/// <summary>
	/// ドアが開いている数をカウント
	/// </summary>
	int m_OpenDoorRequestCount = 0;
	/// <summary>
	/// ルーチン使用中の扉の開閉回数
	/// </summary>
	int m_LockRequestCount = 0;
	/// <summary>
	/// 退場できるかインターバルで判断して停止させる
	/// </summary>
	float m_LastExitTime = 0f;
    [SerializeField]
    private Transform m_FruitsTipRoot;
    [SerializeField]
    private FruitsTip[] tips;

	/// <summary>
	/// 登場ルーチン用の引数
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 thresholdPoint;
		public Vector3 stayPoint;
		public float thresholdPointReachTime;
		public float stayPointReachTime;
		public float stayAnimTime;
		public int minStayCount;
		public int maxStayCount;
	}

	/// <summary>
	/// 入り口の座標を返却します
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[]{ m_EntryPoint});
	}

	public override bool IsBusy()
	{
		// True while any character is inside.
		return m_EnteringCount > 0;
	}

    public override bool IsAllBusy()
    {
        return m_EnteringCount >= m_MaxEnteringCount;
    }

	/// <summary>
	/// With a single entry, the per-index answer is the same as the whole-house answer.
	/// </summary>
	public override bool IsBusyByEntryPoint(int i)
	{
		return IsAllBusy();
	}

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

	public void Finish()
	{
		// Pairs with the increment in IsUsable.
		m_EnteringCount -= 1;
	}
	[SerializeField]
	private bool m_EditFruitsTipPath;

	// Use this for initialization
	protected override void Awake () 
	{
		base.Awake();

        // The count starts at zero and the house joins the static list that OnDestroy leaves.
        m_EnteringCount = 0;
        decoHouses.Add(this);
        for (int i = 0; i < tips.Length; i++)
        {
            // Example: a home at (0.3, 1, 0) gives a flipped position of (-0.3, 1, 0). The bounce
            // point is mirrored the same way.
            tips[i].defaultPosition = tips[i].tips.transform.localPosition;
            Vector3 flipped = tips[i].defaultPosition;
            flipped.x = flipped.x * - 1;
            tips[i].flippedPosition = flipped;

            Vector3 bouncePosition = tips[i].bouncePosition;
            bouncePosition.x = bouncePosition.x * -1;
            tips[i].flipBouncePosition = bouncePosition;
        }
	}

    /// <summary>
    /// Puts every tip back home and forces the door closed.
    /// </summary>
    public void DecopartsMoved()
    {
        _InitTips();
        ResetDoor();
    }

    void _InitTips()
    {
        for (int i = 0; i < tips.Length; i++)
        {
            // Stops every coroutine on this component, so tip flights in progress end before the
            // positions are reset.
            StopAllCoroutines();

            var tipSprite = tips[i].tips.GetComponent<exSprite>();
            tipSprite.color = new Color(1, 1, 1, 1);
            tips[i].tips.transform.rotation = Quaternion.Euler(0, 0, 0);
            // An x scale of -1 mirrors the tip when the house is turned.
            tips[i].tips.transform.localScale = IsTurned() ? new Vector3(-1, 1, 1) : Vector3.one;
            tips[i].tips.transform.localPosition = IsTurned() ? tips[i].flippedPosition : tips[i].defaultPosition;
            tips[i].jumped = false;
        }
    }

    public override void TapAction()
    {
        if (tips.Length == 0)
            return;

        // count runs from 0 to Length inclusive, and the first count tips are launched in array
        // order. With 3 tips and count 2, tips 0 and 1 launch, tip 1 starting 0.01 s later.
        int count = Random.Range(0, tips.Length + 1);
        for (int i = 0; i < count; i++)
        {
            if(!tips[i].jumped)
                StartCoroutine(_RandomFruitsTipAction(tips[i], i / 100f));
        }
    }

    IEnumerator _RandomFruitsTipAction(FruitsTip tips, float interval = 0f)
    {
        // Set before the delay so that taps during the delay cannot launch the same tip twice.
        tips.jumped = true;
        yield return new WaitForSeconds(interval);
        var sprite = tips.tips.GetComponent<exSprite>();
        var jCurves = tips.bezierOffset;
        Vector3 startPosition = IsTurned() ? tips.flippedPosition : tips.defaultPosition;
        Vector3 toPosition = IsTurned() ? tips.flipBouncePosition : tips.bouncePosition;
        // The control point is (start + to + offset) scaled by bounceTime/4. With bounceTime 2 it
        // becomes (start + to)/2 + offset/2.
        var bezier = new Bezier2(startPosition, (startPosition + toPosition + jCurves) * tips.bounceTime / 4f, toPosition);
        // The flight lasts bounceTime/4 of curve time, and after the first third time runs at
        // double speed. With bounceTime 2, 0.167 s normal plus 0.333 s at double speed takes about
        // 0.33 s.
        float time = tips.bounceTime / 4f;
        float t = 0;
        while (t < time)
        {
            float rate = Mathf.Clamp01(t / time);
            tips.tips.transform.localPosition = bezier.GetPointAtTime(rate);
            if (t > time / 3)
                t += Time.deltaTime * 2f;
            else
                t += Time.deltaTime;
            yield return null;
        }
        // Snaps to the exact end, since the loop can stop short of rate 1.
        tips.tips.transform.localPosition = toPosition;
        yield return null;

        float rotStart = 0f;
        // The integer Random.Range gives 10 to 359 degrees at 100 degrees per second, so 180 takes
        // 1.8 s. The angles are scaled by interval, so tip 0 (interval 0) stays unrotated.
        float rotEnd = Random.Range(10, 360);
        while (rotStart < rotEnd)
        {
            rotStart += Time.deltaTime * 100f;
            tips.tips.transform.rotation = Quaternion.Euler(0 - rotStart * interval / 2, 0, 0 + rotStart * interval);
            yield return null;
        }

        yield return new WaitForSeconds(m_TipsAliveAtTime / 4f);
        for (float t2 = 0; t2 < m_TipsAliveAtTime / 2f; t2 += Time.deltaTime)
        {
            // Alpha falls linearly to 0 over the loop. With 6, the alpha is 0.5 at 1.5 s.
            sprite.color = new Color(1, 1, 1, 1 - Mathf.Clamp01(t2 / m_TipsAliveAtTime * 2f));
            yield return null;
        }
        // Waits until the regrow coroutine has finished.
        yield return StartCoroutine(_WaitOnFruitsTips(tips));
    }

    IEnumerator _WaitOnFruitsTips(FruitsTip tips)
    {
        // The tip reappears at home with zero scale before growing.
        tips.tips.transform.rotation = Quaternion.Euler(0, 0, 0);
        tips.tips.transform.localPosition = IsTurned() ? tips.flippedPosition : tips.defaultPosition;
        tips.tips.transform.localScale = Vector3.zero;
        var sprite = tips.tips.GetComponent<exSprite>();
        yield return null;
        for (float t = 0; t < m_TipsAliveAtTime / 2f; t += Time.deltaTime)
        {
            // value reaches 1 at a fifteenth of the alive time (0.4 s for 6), then holds there for
            // the rest of the loop. The x scale is negated when turned.
            var value = 0f + Mathf.Clamp01(t / m_TipsAliveAtTime * 15f);
            sprite.color = new Color(1, 1, 1, value);
            tips.tips.transform.localScale = new Vector3(IsTurned() ? - value : value, value, value);
            yield return null;
        }
        yield return null;
        // Final values are forced, and jumped is cleared last so the tip can only be launched
        // again after the regrow.
        sprite.color = new Color(1, 1, 1, 1);
        tips.tips.transform.localScale = IsTurned() ? new Vector3(-1, 1, 1) : Vector3.one; 
        yield return null;
        tips.jumped = false;
    }

    void OnDestroy()
    {
        decoHouses.Remove(this);
    }

    static List<FruitsTreeHouse> decoHouses = new List<FruitsTreeHouse>();

    public static FruitsTreeHouse GetRandomDecoHouse()
    {
        if(decoHouses.Count == 0)
            return null;

        // Same filter as the other houses: alive, has an objManager, fixed, and not full.
        var r = decoHouses.Where(house => house != null && house.objManager != null && house.objManager.IsFixed() && !house.IsAllBusy()).ToArray();
        if(r.Length <= 0)
            return null;
        return r[Random.Range(0, r.Length)];
    }
	/// <summary>
	/// ルーチンを使用できるかチェックして利用可能であれば登場ルーチンを解決する
	/// </summary>
	/// <param name="chara"></param>
	/// <returns></returns>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if((IsAllBusy()))
		{
			return null;
		}

		// キャラの位置
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		// 入口の座標を取得
		Vector3 entryPoint = RevisionTurn(m_EntryPoint);
		// 一定以上離れていたら無視
		if(0 < m_MaxEnteringCount)
		{
			// A character too far from the entry is refused without claiming a place.
			if(( entryPoint - charaPos ).sqrMagnitude > DecopartsManager.ENTRY_DISTANCE_LIMIT_SQR )
			{
				return null;
			}
			// The place is claimed before returning, so the next call already sees the higher
			// count.
			m_EnteringCount += 1;
			RoutineParam routineParam = new RoutineParam()
			{
				entryPoint = entryPoint,
				thresholdPoint = RevisionTurn (m_ThresholdPoint),
				stayPoint = RevisionTurn (m_StayPoint),
				stayAnimTime = m_StayAnimTime,
				minStayCount = m_MinStayCount,
				maxStayCount = m_MaxStayCount,
				thresholdPointReachTime = m_ThresholdPointReachTime,
				stayPointReachTime = m_StayPointReachTime
			};
			// 変更ステートに設定して返却する
			return CreateParam(changeState, routineParam);
		}
		return null;
	}

	/// <summary>
	/// アニメーションをロックする
	/// </summary>
	/// <param name="isLock"></param>
	public void RequestLockAnimation(bool isLock)
	{
		if (isLock)
		{
			m_LockRequestCount += 1;
		}
		else
		{
			m_LockRequestCount -= 1;
		}
	}

	/// <summary>
	/// ドアを開ける
	/// </summary>
	public void OpenDoor()
	{
		m_CloseDoorObject.SetActive(false);
		m_OpenDoorObject.SetActive(true);
		// Counter keeps the door open while more than one character uses it.
		m_OpenDoorRequestCount += 1;
	}

	/// <summary>
	/// ドアを閉じる
	/// </summary>
	public	void CloseDoor()
	{
		m_OpenDoorRequestCount -= 1;
		// Only closes once every open request has been matched.
		if (m_OpenDoorRequestCount == 0)
		{
			m_CloseDoorObject.SetActive(true);
			m_OpenDoorObject.SetActive(false);
		}
		// Called on every CloseDoor, whether or not the door actually closed.
		ToggleLightUp();
	}

	/// <summary>
	/// ドアをリセット
	/// </summary>
	public void ResetDoor()
	{
			// Forces the door closed and clears its counter without touching m_EnteringCount.
			m_OpenDoorRequestCount = 0;
			m_CloseDoorObject.SetActive(true);
			m_OpenDoorObject.SetActive(false);
	}

	/// <summary>
	/// 退場できるかを判定する
	/// </summary>
	public bool CanExitRoom()
	{
		// Same shared exit gate: a true result stamps the time, delaying the next exit by
		// m_ExitRoomInterval.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval)
		{
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

	/// <summary>
	/// 家をタップした際のアニメーション再生処理定義
	/// 大事なのは各オブジェクトにあるIsAnimating関数で判断し現在アニメーション中なのかを判断する
	/// </summary>
	public void PlayTapAnimation()
	{
		// Nothing is started while a clip is playing or a lock is held.
		if(IsAnimating() || IsLockingAnimation())
		{
			return;
		}
		if(GetComponent<Animation>().GetClip("DecopartsTap") != null)
		{
			GetComponent<Animation>().Play("DecopartsTap");
		}
		if(GetComponent<Animation>().GetClip("DecopartsTap2") != null)
		{
			GetComponent<Animation>().Play("DecopartsTap2");
		}
	}

	/// <summary>
	/// タップ以外の動作なんらかのアニメーションしたきに設定するアニメーション
	/// </summary>
	public virtual void PlayAnimation()
	{
	}

	/// <summary>
	/// 照明のオンオフ・必要なければ空のままでかまいません
	/// </summary>
	public virtual void ToggleLightUp()
	{

	}

	/// <summary>
	/// 自身のアニメーションが再生中かどうか
	/// </summary>
	/// <returns></returns>
	public	bool IsAnimating()
	{
		return GetComponent<Animation>().isPlaying;
	}

	/// <summary>
	/// 再生ロック中かどうかを返却します
	/// </summary>
	/// <returns></returns>
	bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}
}
