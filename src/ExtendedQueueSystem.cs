/*
 * Keeps a single line of characters on a decoration part, with one slot per wait point: slot 0 is
 * the front and higher indices are further back. IsUsable matches an arriving character to a free
 * slot by its queue entry point, and Assign claims that slot. Later calls move the character
 * forward one slot (MoveNextWaitPoint) or two past a sleeping one (IsSkippable, then
 * SkipWaitPoint), and ReleaseWaitPointSafe frees it. The charas array is the shared occupancy
 * state, and a character's WaitPointIndex names the slot it holds. Entry points are mirrored on x
 * by RevisionTurn when the ObjectManager reports a turn, while wait and shortcut points go through
 * DecopartsManager.TransformPoint.
 */
using System.Linq;
using System;
using UnityEngine;
public class ExtendedQueueSystem : MonoBehaviour
{
    private ObjectManager objManager;
    private DecopartsManager decoparts;

    [SerializeField]
    public float minCheckInterval = 0.1f;
    [SerializeField]
    public float maxCheckInterval = 0.5f;
    [SerializeField]
    public float minSleepTime = 5f;
    [SerializeField]
    public float maxSleepTime = 10f;
    [SerializeField]
    public float actionInterval = 1.5f;
    [SerializeField]
    public float minLookAround = 3f;
    [SerializeField]
    public float maxLookAround = 5f;
    [SerializeField]
    public int lookToDecoparts = 0;
    [SerializeField]
    public int sleepParsent = 30;
    [SerializeField]
    public int lookAroundParsent = 10;
    [SerializeField]
    public int turnParsent = 30;
    [SerializeField]
    public int danceParsent = 30;
    [SerializeField]
    public bool fixedSleepDirection = false;
    [SerializeField]
    public bool sleepDirection = false;

    [SerializeField]
    public int skippedParsentOnSkippable = 30;
    [SerializeField]
    public int wakeupParsentOnSkippable = 30;

    [SerializeField]
    public float acceptInterval = 0.8f;
    /// <summary>
    /// Counts down in Update, and TryAccept refuses while it is above zero; with acceptInterval
    /// 0.8, a second accept succeeds only after about 0.8 seconds of frames.
    /// </summary>
    private float acceptIntervalTimer = 0;

    #region entry and waitpoint transform data
    [SerializeField]
    public Vector3 entryPoint;
    [SerializeField]
    public Vector3[] queueEntryPoints;
    [SerializeField]
    public Vector3[] shortCutPoints;
    [SerializeField]
    public Vector3[] waitPoints;
    #endregion

    #region waitpoint char data
    /// <summary>
    /// Occupant per wait point, sized to waitPoints in Awake; null means the slot is free.
    /// </summary>
    private CharacterState_Decoparts_ExtendedQueueSystem[] charas;
    #endregion

    [SerializeField]
    public CharacterState transitionState;

    /// <summary>
    /// Carries the slot chosen in IsUsable on to Assign, together with the queue that owns it.
    /// </summary>
    public class RoutineParam
    {
        public int waitPointIndex;
        public ExtendedQueueSystem extendedQueueSystem;
    }


void Awake()
{
    // Every slot query indexes this array, so Awake must run first; IsUsable and the skip lookup
    // use the same slot numbers on queueEntryPoints and shortCutPoints, so those need at least as
    // many entries as waitPoints.
    this.charas = new CharacterState_Decoparts_ExtendedQueueSystem[this.waitPoints.Length];
    this.objManager = this.GetComponent<ObjectManager>();
    this.decoparts = this.GetComponent<DecopartsManager>();
}

public bool TryAccept()
{
    if(this.acceptIntervalTimer > 0)
        return false;
    this.acceptIntervalTimer = this.acceptInterval;
    return true;
}

void Update()
{
    // The timer may go slightly negative, which TryAccept treats the same as zero.
    if(this.acceptIntervalTimer > 0)
        this.acceptIntervalTimer -= Time.deltaTime;
}

public bool IsSleepingPrevChara(CharacterState_Decoparts_ExtendedQueueSystem chara)
{
    // The previous character is the one behind, at the next higher index.
    var idx = chara.WaitPointIndex + 1;

    if(this.charas.Length <= idx)
        return false;
    if(this.charas[idx] == null)
        return false;

    return this.charas[idx].Sleeping;
}

public void WalkupPrevChara(CharacterState_Decoparts_ExtendedQueueSystem chara)
{
    this.charas[chara.WaitPointIndex + 1].WakeUp();
}

public bool IsWaited(int index)
{
    return (this.charas[index] != null);
}

#region public methods
public Vector3 GetWaitPointPosition(CharacterState_Decoparts_ExtendedQueueSystem chara)
{
    return this.decoparts.TransformPoint(this.waitPoints[chara.WaitPointIndex]);
}
public Vector3 GetNextWaitPointPosition(CharacterState_Decoparts_ExtendedQueueSystem chara)
{
    var idx = NextWaitPoint(chara.WaitPointIndex);
    return this.decoparts.TransformPoint(this.waitPoints[idx]);
}
public Vector3 GetPrevWaitPointPosition(CharacterState_Decoparts_ExtendedQueueSystem chara)
{
    var idx = PrevWaitPoint(chara.WaitPointIndex);
    return this.decoparts.TransformPoint(this.waitPoints[idx]);
}
public Vector3 GetSkipPointPosition(CharacterState_Decoparts_ExtendedQueueSystem chara)
{
    // Indexed by the character's current slot, not by the slot it lands on.
    return this.decoparts.TransformPoint(this.shortCutPoints[chara.WaitPointIndex]);
}
public void WalkupNextChara(CharacterState_Decoparts_ExtendedQueueSystem chara)
{
    var idx = NextWaitPoint(chara.WaitPointIndex);
    var nextChara = this.charas[idx];
    if(nextChara != null)
        nextChara.WakeUp();
}

public CharacterState_Decoparts_ExtendedQueueSystem GetNextChara(CharacterState_Decoparts_ExtendedQueueSystem chara)
{
    // Returns the occupant one slot ahead, or null at the head or when that slot is empty.
    var index = chara.WaitPointIndex;
    if(index <= 0)
        return null;
    return this.charas[index - 1];
}

public void MoveNextWaitPoint(CharacterState_Decoparts_ExtendedQueueSystem chara)
{
    // The post-decrement clears the old slot, and WaitPointIndex is already one lower when the
    // next line stores the character; for example, index 3 clears slot 3 and fills slot 2.
    this.charas[chara.WaitPointIndex--] = null;
    this.charas[chara.WaitPointIndex] = chara;
}

public void ReleaseWaitPointSafe(CharacterState_Decoparts_ExtendedQueueSystem chara)
{
    if(chara == null)
        return;
    var idx = chara.WaitPointIndex;
    // The identity check stops a character with a stale index from clearing a slot that another
    // character now holds.
    if(this.charas[idx] == chara)
    {
        this.charas[idx] = null;
    }
}

public bool IsTop(CharacterState_Decoparts_ExtendedQueueSystem chara)
{
    return (chara.WaitPointIndex == 0);
}

/// <summary>
/// Forward is toward index 0, so the next wait point is one lower and the previous one is one
/// higher.
/// </summary>
public int NextWaitPoint(int index)
{
    return index - 1;
}

public int PrevWaitPoint(int index)
{
    return index + 1;
}

public bool IsSkippable(CharacterState_Decoparts_ExtendedQueueSystem chara)
{
    var index = chara.WaitPointIndex;
    // Skipping needs a sleeper at index-1 and a free landing slot at index-2; for example, index 4
    // with a sleeper in slot 3 and slot 2 empty gives true.
    if(index <= 1)
        return false;

    var nextCharacter = this.charas[index - 1];
    if(nextCharacter == null)
        return false;

    return (nextCharacter.Sleeping && this.charas[index - 2] == null);
}

public void SkipWaitPoint(CharacterState_Decoparts_ExtendedQueueSystem chara)
{
    // Expects the state IsSkippable checks: the character just ahead is flagged as skipped, then
    // this one moves two slots forward.
    this.charas[chara.WaitPointIndex] = null;
    this.charas[chara.WaitPointIndex - 1].BeSkiped = true;
    chara.WaitPointIndex = chara.WaitPointIndex - 2;
    this.charas[chara.WaitPointIndex] = chara;
}

public bool Assign(CharacterState_Decoparts_ExtendedQueueSystem chara, RoutineParam param)
{
    // WaitPointIndex is written before the occupancy test, so a refused Assign still leaves the
    // character pointing at that slot.
    chara.WaitPointIndex = param.waitPointIndex;
    Debug.Log("@@@WaitPointIndex: " + chara.WaitPointIndex);
    if(this.charas[chara.WaitPointIndex] != null)
        return false;
    this.charas[chara.WaitPointIndex] = chara;
    return true;
}

#endregion

public DecopartsManager.Param IsUsable(Character chara)
{
    // The character's offset is mirrored instead of the entry points, because flipping x on either
    // side gives the same distance.
    var charaPos = RevisionTurn(chara.transform.localPosition - this.transform.localPosition);
    for(var i = 0; i < this.waitPoints.Length; i++)
    {
        if(this.charas[i] != null)
            continue;
        var pos = this.queueEntryPoints[i];
        // Accepts only within about 0.32 units (0.1 squared) of a free slot's entry point, and the
        // first such slot wins.
        if((pos - charaPos).sqrMagnitude > 0.1f)
            continue;
        var param = new RoutineParam();
        param.waitPointIndex = i;
        param.extendedQueueSystem = this;
        return new DecopartsManager.Param(this.decoparts, param, CharacterState.Decoparts_ExtendedQueueSystem);
    }
    return null;
}

public Vector3 [] GetEntryPoints()
{
	// Array.ConvertAll returns a new array, so queueEntryPoints itself stays unmirrored.
	return this.RevisionTurn(this.queueEntryPoints);
}

public bool Any()
{
	return this.charas.Any(c => c != null);
}
public bool IsBusyByEntryPoint(int entryPointIndex)
{
    // Entry point indices and slot indices coincide, so an entry is busy exactly when its slot is
    // occupied.
    return (this.charas[entryPointIndex] != null);	
}

#region parts transform functions

public bool IsTurned()
{
    // A missing ObjectManager counts as not turned.
    return this.objManager != null && this.objManager.HasTurned;
}

public Vector3 RevisionTurn(Vector3 p)
{
    if(!IsTurned())
        return p;
    p.x = -p.x;
    return p;
}

public Vector3[] RevisionTurn(Vector3[] p)
{
    return Array.ConvertAll(p, new Converter<Vector3, Vector3>(RevisionTurn));
}
#endregion
}
