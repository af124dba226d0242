/*
 * Runs a seat-style decoration part where each entry point is one seat. Occupancy is a bitmask:
 * IsUsable claims the first free seat whose entry point is close enough to the character and
 * passes its index on through CreateParam. Finish later clears that seat's bit. The seat points
 * are stored in local space and handed out in world space through TransformPoint, while
 * GetEntryPoints and the distance check use RevisionTurn.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DrarivanCar : DecopartsManager {

    /// <summary>
    /// One confetti effect; PlayParticles spawns it only when isTurn matches the part's current
    /// turn state.
    /// </summary>
    [Serializable]
    public class ConfettiOption
    {
        public bool           isTurn;
        public GameObject     Prefab;
        public Vector3        Position;
    };

    [Serializable]
    public class RoutineParam {
        public int index;
    }

    /// <summary>
    /// entryPoints, jumpPoints, sitStartPoints and sitEndPoints are all read by the same seat
    /// index, so they need matching lengths.
    /// </summary>
    [SerializeField]
    public  Vector3[]   entryPoints;
    [SerializeField]
    public  Vector3[]   jumpPoints;
    [SerializeField]
    public  Vector3[]   sitStartPoints;
    [SerializeField]
    public  Vector3[]   sitEndPoints;
    [SerializeField]
    public  Vector3     jumpLookPoint;
    [SerializeField]
    public  Vector3     sitLookPoint;
    [SerializeField]
    public  float       minSitTime;
    [SerializeField]
    public  float       maxSitTime;
    [SerializeField]
    public  float       halfSittingTime;

    [SerializeField]
    private List<ConfettiOption>  m_ConfettiOptions;
    
    /// <summary>
    /// Bit n is set while seat n is taken.
    /// </summary>
    private int busyBit = 0;
    /// <summary>
    /// Mask with one bit per seat, built in Awake. IsAllBusy compares busyBit against it.
    /// </summary>
    private int allBusy = 0;

    public Vector3 GetEntryPoint(int index) {
        return TransformPoint(entryPoints[index]);
    }

    public Vector3 GetJumpPoint(int index) {
        return TransformPoint(jumpPoints[index]);
    }

    public Vector3 GetSitStartPoint(int index) {
        return TransformPoint(sitStartPoints[index]);
    }

    public Vector3 GetSitEndPoint(int index) {
        return TransformPoint(sitEndPoints[index]);
    }

    public Vector3 GetJumpLookPoint() {
        return TransformPoint(jumpLookPoint);
    }

    public Vector3 GetSitLookPoint() {
        return TransformPoint(sitLookPoint);
    }

    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(entryPoints);
    }

    public override bool IsBusy() {
        if(busyBit == 0) {
            return false;
        }

        return true;
    }

    public override bool IsAllBusy() {
        if (busyBit == allBusy) {
            return true;
        }

        return false;
    }

    public override bool IsPlayingAnimation() {
        return false;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex) {
        int check = 1 << entryPointIndex;

        if((check & busyBit) == 0) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Animation is allowed only while no seat is taken.
    /// </summary>
    public override bool IsAnimationEnable() {
        return !IsBusy();
    }

    protected override void Awake() {
        base.Awake();
        // Sized from sitStartPoints. For example, 3 seats give (1 << 3) - 1 = 7, so IsAllBusy
        // becomes true when busyBit reaches 7.
        allBusy = (1 << sitStartPoints.Length) - 1;
    }

    /**
     * @brief パーティクルを実行する
     */
    public void PlayParticles()
    {
        // 各パーティクルを参照して、生成を行う。
        for (int i = 0; i < m_ConfettiOptions.Count; ++i)
        {
            // Only effects that match the current turn state are created; the rest are skipped.
            if (m_ConfettiOptions[i].isTurn != IsTurned()) { continue;}

            // Each call creates fresh instances under this object, and nothing here removes them.
            GameObject particle = Instantiate(m_ConfettiOptions[i].Prefab);

            particle.SetParent(this.transform);
            particle.transform.localPosition = RevisionTurn(m_ConfettiOptions[i].Position);

            particle.SetActive (true);
        }
    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // Position relative to this part, in the same local frame as the turn-adjusted entry
        // points it is compared against.
        Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		

        // 番兵などで外で待つキャラの待機位置を取得するため、
        // ここではリストを回して順当に座れる好きな所へ
        for (int i = 0; i < entryPoints.Length; ++i)
        {
            Vector3 entryPoint = RevisionTurn(entryPoints[i]);

            // 長距離からの歩行は彷徨いのもと
            if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) { continue; }

            int useBit = 1 << i;

            if ((busyBit & useBit) != 0) { continue; }
            // The seat is claimed here, before the character starts moving, so a second caller in
            // the same frame will not get it.
            busyBit |= useBit;

            RoutineParam param = new RoutineParam();
            param.index = i;
            
            return CreateParam(CharacterState.Decoparts_DrarivanCar, param);
        }    
        // Null means no free seat is in range.
        return null;
    }

    public void Finish(int index) {
        // Masking the index with 0x1f keeps the shift between 0 and 31.
        busyBit &= ~(1 << (index & 0x1f));
    }
}
