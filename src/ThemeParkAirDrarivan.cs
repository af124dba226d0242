/*
 * Lets characters use an air house decoration. IsUsable gives a nearby character a free slot,
 * marked as one bit in m_UseMask, together with its own copy of the window path, shifted and
 * passed through TransformPoint, and raises m_EnteringCount. Finish takes the same mask back to
 * free the slot and lowers the count. The door, light and smoke use counters, so overlapping users
 * only switch them off when the count returns to zero. A static list holds every live instance so
 * that GetRandomDecoHouse can pick a free, fixed house at random.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System.Linq;
using System.Collections.Generic;
using System;

/// <summary>
/// テーマパーク11-3の空気nyanko
/// </summary>
public class ThemeParkAirDrarivan : DecopartsManager
{
    /// <summary>
    /// 入る座標で侵入と窓で共有
    /// </summary>
	[SerializeField]
	private List<Vector3> m_EntryPoints;
    /// <summary>
    /// 侵入＆すり抜けパラメータ
    /// </summary>
	[SerializeField]
	private EnteringAndWindow m_EnteringAndWindowParam;
    /// <summary>
    /// 扉閉じてる時のアクティブオブジェクト
    /// </summary>
	[SerializeField]
	private List<GameObject> m_CloseDoorObjects;
    /// <summary>
    /// 扉開けてる時のアクティブオブジェクト
    /// </summary>
	[SerializeField]
	private List<GameObject> m_OpenDoorObjects;
    /// <summary>
    /// 電気ついてる時のアクティブオブジェクト
    /// </summary>
	[SerializeField]
	private List<GameObject> m_LightOnObjects;
    /// <summary>
    /// 電気切れてる時のアクティブオブジェクト
    /// </summary>
	[SerializeField]
	private List<GameObject> m_LightOffObjects;
    /// <summary>
    /// 煙パーティクル
    /// </summary>
	[SerializeField]
	private List<ParticleEmitter> m_SmokeParticles;
    /// <summary>
    /// 窓閉じている時のアクティブオブジェクト
    /// </summary>
	[SerializeField]
	private List<GameObject> m_CloseWindowObjects;
    /// <summary>
    /// 窓開けているときのアクティブオブジェクト
    /// </summary>
	[SerializeField]
	private List<GameObject> m_OpenWindowObjects;
    /// <summary>
    /// デコパーツアニメーション
    /// </summary>
	[SerializeField]
	private Animation decoAnimation;
    /// <summary>
    /// 入る座標の位置によるオフセット(各座標とは無関係)
    /// </summary>
	[SerializeField]
	private float[] offsetOfEachChara = new float[MAX_ACTION_COUNT];
    /// <summary>
    /// 退場できるまでの感覚(表示上)
    /// </summary>
	[SerializeField]
	private float m_ExitRoomInterval = 1.0f;
    /// <summary>
    /// 変更するキャラステート
    /// </summary>
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_ThemeParkAirDrarivan;

    /// <summary>
    /// 扉の開閉を制御
    /// </summary>
    private int m_OpenDoorRequestCount;
    /// <summary>
    /// 電気や煙の表示非表示を制御
    /// </summary>
    private int m_EnteringCount;
    /// <summary>
    /// アニメーションを抑制する
    /// </summary>
    private int m_LockRequestCount;
    /// <summary>
    /// 最後に退場（見えるように）した時間
    /// </summary>
	private float m_LastExitTime;

    /// <summary>
    /// 使用してる動作の管理
    /// </summary>
	private int m_UseMask;     

	/// <summary>
	/// 同時進入の数
	/// 0なら同時に入れない。
	/// </summary>
	[SerializeField]
	private static int MAX_ENTERING_AND_WINDOW_COUNT = 1;
	
	/// <summary>
	/// 最大進入の数
	/// </summary>
	private static int MAX_ACTION_COUNT = MAX_ENTERING_AND_WINDOW_COUNT;

    /// <summary>
    /// カメラの描画を含めてシーンに含まれる他の全空気ニャンコを管理するの必要
    /// </summary>
	private static List<ThemeParkAirDrarivan> decoHouses = new List<ThemeParkAirDrarivan>();

    /// <summary>
    /// エントリーポイントを習得する
    /// </summary>
    /// <returns></returns>
    public override Vector3[] GetEntryPoints()
	{
		// Entry points are returned after RevisionTurn, the same conversion IsUsable applies
		// before its distance check, so what callers see matches what the check uses.
		return RevisionTurn(m_EntryPoints.ToArray());
	}

    /// <summary>
    /// 使用されているかどうか
    /// </summary>
    /// <returns></returns>
    public override bool IsBusy()
	{
        // Any set bit means at least one slot is taken; IsAnimationEnable returns the opposite of
        // this.
        return m_UseMask != 0;
	}

    /// <summary>
    /// 全体が使用されているかどうか
    /// </summary>
    /// <returns></returns>
	public override bool IsAllBusy()
    {
        // Builds a mask with one bit per entry point: with 3 entry points, (1 << 3) - 1 = 0b111.
        var mask = (1 << m_EntryPoints.Count) - 1;
        // All busy only when every one of those bits is set in m_UseMask; bits above the entry
        // count are ignored.
        return (m_UseMask & mask) == mask;
	}

    /// <summary>
    /// その座標が使えるかどうか
    /// </summary>
    /// <param name="entryPointIndex"></param>
    /// <returns></returns>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // Slot index maps to bit index, matching the 1 << index that IsUsable stores as useMask.
        return (m_UseMask & (1 << entryPointIndex)) != 0;
    }    

    /// <summary>
    /// アニメーション再生中か
    /// </summary>
    /// <returns></returns>
    public override bool IsPlayingAnimation()
    {
        // Reports playing only while every slot is taken.
        return IsAllBusy();
    }

	/// <summary>
	/// 終了時に呼ぶ
	/// </summary>
	/// <param name="useMask"></param>
    public void Finish(int useMask)
    {
        //撤退可能なので終了
        this.m_UseMask &= ~useMask;

        //電気と、煙表示を非表示
        m_EnteringCount--;
        // SetLight(false) and SetSmog(false) only switch off at a count of zero, so the count must
        // drop first: with two users inside, the first Finish leaves it at 1 and the light and
        // smoke stay on; the second brings it to 0 and turns them off.
        SetLight(false);
        SetSmog(false);
    }
    
     /// <summary>
    /// 生き成る
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        this.m_UseMask = 0;
        m_EnteringCount = 0;
        // Registers this house so GetRandomDecoHouse can pick it; OnDestroy removes it again.
        decoHouses.Add(this);
    }
    
    /// <summary>
    /// 解放
    /// </summary>
    void OnDestroy()
    {
        decoHouses.Remove(this);
    }

    /// <summary>
    /// 使われていない空気ニャンコハウスを返す
    /// </summary>
    /// <returns></returns>
    public static ThemeParkAirDrarivan GetRandomDecoHouse()
    {
        // Returns null when no house exists, and again below when none qualifies.
        if (decoHouses.Count == 0)
        {
            return null;
        }

       var fixedHouses = decoHouses.Where(house =>
            {
                // The null test also drops destroyed objects still left in the list, since
                // UnityEngine.Object overloads ==.
                if (house == null || house.objManager == null)
                {
                    return false;
                }
                // Only houses whose objManager reports IsFixed are eligible.
                if (!house.objManager.IsFixed())
                {
                    return false;
                }
                // A house with at least one free slot qualifies.
                return !house.IsAllBusy();   // 空きが入るものが入れる
            }).ToArray();
        if (fixedHouses.Length == 0)
        {
            return null;
        }
        // Integer Random.Range excludes the upper bound, so the index stays within 0..Length-1.
        return fixedHouses[UnityEngine.Random.Range(0, fixedHouses.Length)];
    }

    /// <summary>
    /// 空気ニャンコハウスのアニメーションを再生する
    /// ニャンコが座った時に呼ぶ
    /// </summary>
    public void PlayDecoAnimation()
    {
        // Starts the clip only when this animation is idle, so repeated calls during playback do
        // not restart it.
        if (!decoAnimation.isPlaying)
        {
            decoAnimation.Play();
        }
    }
    
    /// <summary>
    /// 侵入するキャラがn時 すり抜けるか判定する
    /// </summary>
    /// <param name="chara"></param>
    /// <returns></returns>
	protected override DecopartsManager.Param IsUsable(Character chara)
    {
        //使われていたら廃棄
        if (IsAllBusy())
        {
            // No free slot at all, so no character can start.
            return null;
        }

        // Character position relative to this object, in the same space as the turned entry points
        // it is compared against.
        Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;

        //エントリーポイントで1つずつ見る
        for (int index = 0; index < MAX_ACTION_COUNT; index++)
        {
            //その座標は使われてないか
            if (this.IsBusyByEntryPoint(index))
            {
                continue;
            }

            //入口側で判定: 判定に入口と入る座標で同じ値を使用する
            Vector3 startPoint = (RevisionTurn(m_EntryPoints[index]));
            // Squared distance avoids a square root; a character farther than the limit from this
            // slot's entry moves on to the next slot.
            if ((startPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            //動作内容
            var info = new RoutineParam();

			//使用してるもの
            info.useMask = 1 << index;
            // The entry point handed out goes through TransformPoint on the raw point, not the
            // RevisionTurn value used for the distance test.
            info.entryPoint = this.TransformPoint(m_EntryPoints[index]);

			// MAX_ACTION_COUNT equals MAX_ENTERING_AND_WINDOW_COUNT, so every slot the loop
			// reaches takes this branch and gets the WINDOW action.
			if (index < MAX_ENTERING_AND_WINDOW_COUNT)
			{
				info.actionType = ActionType.WINDOW;
				// Clone is a MemberwiseClone, so the two lists are shared with the serialized
				// template until the reassignments below replace them.
				info.enteringAndWindowParams = (EnteringAndWindow)m_EnteringAndWindowParam.Clone();
				
				//パラメータ調整: ディープコピーしてるので弄るのはOK
				info.enteringAndWindowParams.toDoorPoints = AdjustPosList(info.enteringAndWindowParams.toDoorPoints, index);
				// AdjustPosList builds new lists, so reassigning them on the clone leaves the
				// template's lists unchanged; each point is shifted on z by this slot's offset.
				info.enteringAndWindowParams.thresholdPoints = AdjustPosList(info.enteringAndWindowParams.thresholdPoints, index);
				info.enteringAndWindowParams.stayPoint = AdjustPos(info.enteringAndWindowParams.stayPoint, index);

				//ローカルへ変換
				info.enteringAndWindowParams.toDoorPoints = TransformPointList(info.enteringAndWindowParams.toDoorPoints);
				// Offsets are added before this conversion, so they act on the authored points.
				info.enteringAndWindowParams.thresholdPoints = TransformPointList(info.enteringAndWindowParams.thresholdPoints);
				info.enteringAndWindowParams.stayPoint = this.TransformPoint(info.enteringAndWindowParams.stayPoint); 
			}

            // Slot bit and entering count are recorded before returning; Finish(info.useMask)
            // undoes both, and without it the slot stays busy and the light and smoke count stays
            // raised.
            m_UseMask |= info.useMask;
            m_EnteringCount++;

			// Only the first free slot within range is handed out; if none matches, the loop ends
			// and null is returned.
			return CreateParam(changeState, info);            
        }
        //侵入＆すり抜けを使用できない
        return null;
    }

    /// <summary>
    /// アニメーションが使用されているかどうか
    ///（デコパーツにいるとき base.IsEnable を使用しているが処理がない）
    /// </summary>
    /// <returns>使用 : false</returns>
	public override bool IsAnimationEnable()
	{
		// Enabled only when no slot is in use.
		return !IsBusy();
	}

    /// <summary>
    /// アニメーションのロックを要求する
    /// </summary>
    /// <param name="isLock"></param>
    public void RequestLockAnimation(bool isLock)
    {
        // Lock requests are counted, so each true needs a matching false: two locks and one unlock
        // still leave PlayTapAnimation and PlayAnimation blocked.
        if (isLock)
        {
            m_LockRequestCount++;
        }
        else
        {
            m_LockRequestCount--;
        }
    }

    /// <summary>
    /// 表示位置を調整する
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="index"></param>
    private Vector3 AdjustPos(Vector3 pos, int index)
    {
        var offset = 0.0f;
        // Slots beyond the offset array get no shift: with offsets {0.2}, slot 0 moves +0.2 on z
        // and slot 1 moves 0.
        if (index < offsetOfEachChara.Length)
        {
            offset = offsetOfEachChara.ElementAtOrDefault(index);
        }
        pos.z += offset;
        return pos;
    }

    /// <summary>
    /// パス引数の調整を行う
    /// </summary>
    /// <param name="posList"></param>
    /// <param name="index"></param>
    private List<Vector3> AdjustPosList(List<Vector3> posList, int index)
    {
        // Builds a new list instead of editing posList, so the caller's list is left as it was.
        var newPath = new List<Vector3>();
        foreach (var pos in posList)
        {
            newPath.Add(AdjustPos(pos, index));
        }
        return newPath;
    }

    /// <summary>
    /// パス引数の調整を行う
    /// </summary>
    /// <param name="array"></param>
    /// <param name="index"></param>
    private Vector3[] AdjustPosArray(Vector3[] positions, int index)
    {
        var newArray = new Vector3[positions.Length];
        for (int i = 0; i < positions.Length; i++)
        {
            newArray[i] = AdjustPos(positions[i], index);
        }
        return newArray;
    }

    /// <summary>
    /// 扉を開ける
    /// </summary>
	public void OpenDoor()
    {
        // Each call switches to the open set and adds one request, even if the door is already
        // open.
        m_CloseDoorObjects.ForEach(o => o.SetActive(false));
        m_OpenDoorObjects.ForEach(o => o.SetActive(true));
        m_OpenDoorRequestCount++;
    }

    /// <summary>
    /// 扉を閉める
    /// </summary>
	public void CloseDoor()
	{
		// Counts down open requests and shows the closed set only at zero: after OpenDoor twice,
		// the first CloseDoor leaves it open and the second closes it.
		--m_OpenDoorRequestCount;
		if(m_OpenDoorRequestCount == 0)
		{
	        m_CloseDoorObjects.ForEach(o => o.SetActive(true));
	        m_OpenDoorObjects.ForEach(o => o.SetActive(false));			
		}
    }

    /// <summary>
    /// 扉をリセットする
    /// </summary>
    public void ResetDoor()
    {
        // Discards all outstanding open requests, then forces the closed door and turns light and
        // smoke off regardless of m_EnteringCount.
        m_OpenDoorRequestCount = 0;

        m_CloseDoorObjects.ForEach(o => o.SetActive(true));
        m_OpenDoorObjects.ForEach(o => o.SetActive(false));

        SetLightForce(false);
        SetSmogForce(false);
    }

    /// <summary>
    /// 窓を開ける
    /// </summary>
    public void OpenWindow()
    {
        // Unlike the door, the window has no request counter; the last call decides its state.
        m_CloseWindowObjects.ForEach(o => o.SetActive(false));
        m_OpenWindowObjects.ForEach(o => o.SetActive(true));
    }

    /// <summary>
    /// 窓を閉める
    /// </summary>
    public void CloseWindow()
    {
        m_CloseWindowObjects.ForEach(o => o.SetActive(true));
        m_OpenWindowObjects.ForEach(o => o.SetActive(false));
    }

    /// <summary>
    /// 電気のオンオフ
    /// </summary>
    public void SetLight(bool isEnable)
    {
        // Turning on is unconditional; turning off waits until no character is counted as
        // entering.
        if (isEnable)
        {
            m_LightOnObjects.ForEach(o => o.SetActive(true));
            m_LightOffObjects.ForEach(o => o.SetActive(false));
        }
        else if (!isEnable && m_EnteringCount == 0)
        {
            m_LightOnObjects.ForEach(o => o.SetActive(false));
            m_LightOffObjects.ForEach(o => o.SetActive(true));
        }
    }
    
    /// <summary>
    /// 電気を強制的にオンオフする
    /// </summary>
    /// <param name="isEnable"></param>
    private void SetLightForce(bool isEnable)
    {
        // Bypasses the m_EnteringCount check used by SetLight.
        m_LightOnObjects.ForEach(o => o.SetActive(isEnable));
        m_LightOffObjects.ForEach(o => o.SetActive(!isEnable));
    }

    /// <summary>
    /// スモークエミッタのオンオフ
    /// </summary>
    public void SetSmog(bool isEnable)
    {
        // Same rule as SetLight, applied to each ParticleEmitter: emit turns on at once but off
        // only when m_EnteringCount is 0.
        m_SmokeParticles.ForEach(smoke =>
        {
            if (isEnable)
            {
                smoke.emit = true;
            }
            else if (!isEnable && m_EnteringCount == 0)
            {
                smoke.emit = false;
            }
        });
    }

    /// <summary>
    /// スモークエミッタを強制的にオンオフする
    /// </summary>
    /// <param name="isEnable"></param>
    private void SetSmogForce(bool isEnable)
    {
        m_SmokeParticles.ForEach(smoke => smoke.emit = isEnable );
    }

    /// <summary>
    /// 退場できるかどうか
    ///（出現している間に退場を要求すると見た目が不恰好になる）
    /// </summary>
    /// <returns></returns>
    public bool CanExitRoom()
    {
        // Allows an exit only when more than m_ExitRoomInterval seconds have passed since the last
        // allowed one, and records the time on success: with interval 1.0 and a last exit at 5.0,
        // a call at 5.6 returns false and one at 6.2 returns true and stores 6.2.
        if ((Time.time - m_LastExitTime) > m_ExitRoomInterval)
        {
            m_LastExitTime = Time.time;
            return true;
        }

        return false;
    }

    /// <summary>
    /// ニャンコジャンルで使用されているタップアニメーションを再生
    /// </summary>
    public void PlayTapAnimation()
    {
        // Tap clips run only when nothing is playing and no lock is held; each clip is played only
        // if the Animation component has it.
        if (!IsAnimating() && !IsLockingAnimation())
        {
            if (this.GetComponent<Animation>().GetClip("DecopartsTap") != null)
            {
                this.GetComponent<Animation>().Play("DecopartsTap");
            }
            if (this.GetComponent<Animation>().GetClip("DecopartsTap2") != null)
            {
                this.GetComponent<Animation>().Play("DecopartsTap2");
            }
        }
    }

    /// <summary>
    /// ニャンコジャンルで使用されているアニメーションを再生
    ///（ここで再生しなくてもいいので，可変では使わない）
    ///（似たやつは作るな、アニメーション名を作れ）
    /// </summary>
	public void PlayAnimation()
    {
        if (!IsAnimating() && !IsLockingAnimation())
        {
            // Integer Random.Range excludes its upper bound, so with 3 clips the index is 0 or 1
            // and the clip played is DecoHouse0 or DecoHouse1.
            var clipName = UnityEngine.Random.Range(0, this.GetComponent<Animation>().GetClipCount() - 1);
            this.GetComponent<Animation>().Play("DecoHouse" + clipName);
        }
    }

    /// <summary>
    /// アニメーションを再生しているかどうか
    /// </summary>
    /// <returns></returns>
	public bool IsAnimating()
    {
        // Checks the Animation on this object, not the separate decoAnimation field used by
        // PlayDecoAnimation.
        return this.GetComponent<Animation>().isPlaying;
    }

    /// <summary>
    /// アニメーションをロック中かどうか
    /// </summary>
    /// <returns></returns>
    private bool IsLockingAnimation()
    {
        // Positive while more lock requests than unlocks have been made.
        return m_LockRequestCount > 0;
    }

    public enum ActionType
    {
        RIDE,
        WINDOW,
        ENTERING
    }

    /// <summary>
    /// Path and timing template for window entry; IsUsable puts an adjusted copy into each
    /// RoutineParam.
    /// </summary>
    [Serializable]
	public class EnteringAndWindow : System.ICloneable
    {
        /// <summary>
        /// 空気ニャンコハウスの扉にかかるまでの歩行座標
        /// </summary>
		public List<Vector3> toDoorPoints;
        /// <summary>
        /// 空気ニャンコハウスの扉から壁を超えて入ったときの歩行座標
        /// </summary>
		public List<Vector3> thresholdPoints;
        /// <summary>
        /// 空気ニャンコハウスの中での滞在ポイント
        /// </summary>
		public Vector3 stayPoint;
        /// <summary>
        /// 滞在ポイントの横向きかどうか
        /// </summary>
		public bool isLieProne;
        /// <summary>
        /// 滞在時間
        /// </summary>
		public float viewSec = 1.0f;
        /// <summary>
        /// 侵入してから歩き始めるまでの時間
        /// </summary>
		public float waitSec = 0.1f;
		
		public object Clone()
		{
			// Copies value fields; the two lists stay shared references until they are replaced.
			return this.MemberwiseClone();
		}
    }

	/// <summary>
	/// Data that one IsUsable call passes through CreateParam: the slot bit, entry point, action
	/// type and the adjusted path copy.
	/// </summary>
	public class RoutineParam
	{
        /// <summary>
        /// 座標:使用箇所別で配列になっている
        /// </summary>
		public int index;
        /// <summary>
        /// 使用中フラグ
        /// </summary>
		public int useMask;
        /// <summary>
        /// 入る座標
        /// </summary>
        public Vector3 entryPoint;
		
		public ActionType actionType;

        public EnteringAndWindow enteringAndWindowParams;
	}
}
