/*
 * Tree-house decoration part with two rooms under a roof sprite. Characters claim entry points on
 * it, and the roof fades open to show one room or closes to swap rooms. IsUsable claims a free
 * entry near the character in random order by setting its bit in used. Finish releases the entry,
 * clears the character's records and stops the music once nothing is in use. Update ticks the
 * flickering lights, runs the snow while anything is claimed, and advances a state machine. In it
 * READY closes the roof when empty or opens it when occupied, and a tap starts the same opening.
 * The CHANGE states fade the roof, may switch rooms while it is closed, then wait on the room lock
 * and on characters bound to the other room before fading it open.
 */
using UnityEngine;
using System.Collections.Generic;

public class Xmas16TreeHouse : DecopartsManager
{
    /// <summary>
    /// Positions in the part's local space; index i is bit i of used and slot i of readyFlag, and
    /// index 5 is the floor-boots entry.
    /// </summary>
    [SerializeField] public Vector3[] entryPoints;

    [SerializeField] public Vector3[] inPoints;
    [SerializeField] public Vector3[] outPoints;
    [SerializeField] public Vector3[] actionPoints;
    /// <summary>
    /// Read by GetRouteParam at fixed slots: 0 to 4 for the play room, 6 to 10 for the other room
    /// and 5 for both.
    /// </summary>
    [SerializeField] public RouteParam[] routeParam;
    [SerializeField] public Vector3 redBarPosition;
    [SerializeField] public Vector3 greenBarPosition;


    [SerializeField] private GameObject PlayRoomFront;
    [SerializeField] private GameObject PlayRoomBack;
    [SerializeField] private GameObject BathRoomFront;
    [SerializeField] private GameObject BathRoomBack;
    [SerializeField] private GameObject FloorDoorOpen;
    [SerializeField] private GameObject FloorDoorClose;
    [SerializeField] private GameObject BathRoomBed;
    [SerializeField] private exSprite RoofOpen;
    [SerializeField] private exSprite RoofClose;
    [SerializeField] private exSprite[] LightSprite;
    [SerializeField] private ParticleEmitter SnowParticle;

    /// <summary>
    /// Current step of the roof and room state machine, advanced once per frame in Update.
    /// </summary>
    private State Astate;
    /// <summary>
    /// Bitmask of claimed entries, bit i for entryPoints[i]; a value of 32 means only entry 5 is
    /// claimed.
    /// </summary>
    private int used;
    private float waitTime;
    private List<Character> charaList = new List<Character>();
    private List<Character> charaWaitList = new List<Character>();
    /// <summary>
    /// True while the play room's front is shown; Clear keeps this value, so a reset does not
    /// switch rooms.
    /// </summary>
    private bool playRoomFlag;
    /// <summary>
    /// Room lock count; while above zero the CHANGE_*_3 states keep the roof closed.
    /// </summary>
    private int refLockCount;
    /// <summary>
    /// Touch lock count; while above zero EnterDeco does nothing, so neither taps nor READY can
    /// open the roof.
    /// </summary>
    private int touchLockCount;
    /// <summary>
    /// Per entry, the room its character is bound to, read by CheckAnotherRoom; Clear rebuilds it
    /// at entryPoints.Length.
    /// </summary>
    private Kind[] readyFlag;
    /// <summary>
    /// Raised when EnterDeco starts a sequence and lowered once the roof has faded away or the room
    /// swap is done.
    /// </summary>
    private bool fadeOutFlag;
    /// <summary>
    /// Latches when the final roof opening begins, so the lock checks are skipped until it
    /// completes.
    /// </summary>
    private bool fadeInFlag;
    /// <summary>
    /// Number of outstanding open requests on the floor door.
    /// </summary>
    private int floorDoorCount;
    private List<LightParam> lightList = new List<LightParam>();

    /// <summary>
    /// Resets to an idle, closed state: no claims, zero locks, a fresh readyFlag, the current room
    /// re-shown, the floor door forced shut, the roof opaque, lights reset and snow stopped. Awake
    /// calls it after lightList is built, so the lights are reset as well.
    /// </summary>
    private void Clear()
    {
        Astate = State.READY;
        used = 0;
        waitTime = 0;
        refLockCount = 0;
        touchLockCount = 0; 
        readyFlag = new Kind[entryPoints.Length];
        fadeOutFlag = false;
        fadeInFlag = false;
        floorDoorCount = 0;

        charaList.Clear();
        charaWaitList.Clear(); 

        // Re-applies the stored room's visibility without switching rooms.
        ChangeRoom(playRoomFlag);
        // force drops any pending open counts before closing.
        FloorDoor(false, true);

        if (RoofClose != null)
        {
            RoofClose.gameObject.SetActive(true);
            Color col = RoofClose.color;
            col.a = 1.0f;
            RoofClose.color = col;
        }  

		BathRoomBedActive(true);

		StopBGM();

        for (int i = 0; i < lightList.Count; i++)
        {
            lightList[i].Clear();
        }

        if (SnowParticle != null)
        {
            // ClearParticles removes snow already falling, while SnowParticleEmit(false) only
            // stops new flakes.
            SnowParticle.ClearParticles();
        }
        SnowParticleEmit(false);
    }

    public void SnowParticleEmit(bool emit)
    {
        if (SnowParticle != null)
        {
            SnowParticle.emit = emit;
        }
    }

	public void BathRoomBedActive(bool act)
	{
		if (BathRoomBed != null)
		{
			BathRoomBed.gameObject.SetActive(act);
		}
	}

    /// <summary>
    /// Reference-counted door: each open adds one and shows the open sprite, and each close removes
    /// one, showing the closed sprite only at zero. For example open, open, close leaves the count
    /// at 1 and the door open. With force the count is zeroed first, so a forced close always shuts
    /// it.
    /// </summary>
    public void FloorDoor(bool open, bool force = false)
    {
        if (force)
        {
            floorDoorCount = 0;
        }

        if (open)
        {
            floorDoorCount++;
            if (FloorDoorOpen != null){FloorDoorOpen.gameObject.SetActive(true);}
            if (FloorDoorClose != null){FloorDoorClose.gameObject.SetActive(false);}
        }
        else
        {
            floorDoorCount--;
            if (floorDoorCount > 0)
            {
                return;
            }
            // A close without a matching open would reach -1; clamping lets the next open count
            // from zero.
            if (floorDoorCount < 0)
            {
                floorDoorCount = 0;
            }

            if (FloorDoorOpen != null){FloorDoorOpen.gameObject.SetActive(false);}
            if (FloorDoorClose != null){FloorDoorClose.gameObject.SetActive(true);}
        }
    }

    public bool CheckFadeOutFlag()
    {
        return fadeOutFlag;
    }

    public void SetReadyFlag(int index, Kind kind)
    {
        readyFlag[index] = kind;
    }

    public Kind IsReadyFlag(int index)
    {
        return readyFlag[index];
    }

    public bool GetPlayRoomFlag()
    {
        return playRoomFlag;
    }

    /// <summary>
    /// For index 0 to 4, returns a fixed slot when some element carries the action type paired with
    /// that index in the current room. In the play room BOX, TABLE1, TABLE2, TREE1 and TREE2 give
    /// slots 0 to 4; otherwise BED, BOOTS1, BOOTS2, LAG1 and LAG2 give slots 6 to 10. The slot
    /// comes from index, not from the element that matched. Index 5 returns slot 5 in either room
    /// when routeParam is non-empty; anything else returns null.
    /// </summary>
    public RouteParam GetRouteParam(int index)
    {
        for (int i = 0; i < routeParam.Length; i++)
        {
            if (playRoomFlag)
            {
                if (index == 0 && routeParam[i].type == ActionType.P1_BOX)    
                {
                    return routeParam[0];
                }
                else if (index == 1 && routeParam[i].type == ActionType.P1_TABLE1)
                {
                    return routeParam[1];
                }
                else if (index == 2 && routeParam[i].type == ActionType.P1_TABLE2)
                {
                    return routeParam[2];
                }
                else if (index == 3 && routeParam[i].type == ActionType.P1_TREE1)
                {
                    return routeParam[3];
                }
                else if (index == 4 && routeParam[i].type == ActionType.P1_TREE2)
                {
                    return routeParam[4];
                }
            }
            else
            {
                if (index == 0 && routeParam[i].type == ActionType.P2_BED)    
                {
                    return routeParam[6];
                }
                else if (index == 1 && routeParam[i].type == ActionType.P2_BOOTS1)
                {
                    return routeParam[7];
                }
                else if (index == 2 && routeParam[i].type == ActionType.P2_BOOTS2)
                {
                    return routeParam[8];
                }
                else if (index == 3 && routeParam[i].type == ActionType.P2_LAG1)
                {
                    return routeParam[9];
                }
                else if (index == 4 && routeParam[i].type == ActionType.P2_LAG2)
                {
                    return routeParam[10];
                }
            }

            if (index == 5)
            {
                return routeParam[5];
            }
        }

        return null;
    }

    //! 入口の位置配列を取得する.
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    //! Awake.
    protected override void Awake()
    {
        base.Awake();

        // Init reads each sprite's color, so every LightSprite entry must be set.
        for (int i = 0; i < LightSprite.Length; i++)
        {
            LightParam param = new LightParam();
            param.Init(LightSprite[i]);
            lightList.Add(param);
        }

        Clear();
    }

    /// <summary>
    /// Duplicates are ignored, so a character is listed at most once; Finish also removes it.
    /// </summary>
    public void AddCharacterWait(Character chara)
    {
        if (!charaWaitList.Contains(chara))
        {
            charaWaitList.Add(chara);
        }
    }

    public void RemoveCharacterWait(Character chara)
    {
        if (charaWaitList.Contains(chara))
        {
            charaWaitList.Remove(chara);
        }
    }

    public bool CheckCharacterWait(Character chara)
    {
        return charaWaitList.Contains(chara);
    }

    /// <summary>
    /// True when any entry is bound to the room that is not showing: P2 while the play room is up,
    /// P1 otherwise. The CHANGE_*_3 states use this to hold the roof closed for such a character.
    /// </summary>
    public bool CheckAnotherRoom()
    {
        if (playRoomFlag)
        {
            for (int i = 0; i < readyFlag.Length; i++)
            {
                if (readyFlag[i] == Kind.P2)
                {
                    return true;
                }
            }
        }
        else
        {
            for (int i = 0; i < readyFlag.Length; i++)
            {
                if (readyFlag[i] == Kind.P1)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public bool CheckRecLock()
    {
        if (refLockCount == 0) 
        {
            return false;
        }

        return true;
    }

    public void IncRefLock()
    {
        refLockCount++;
    }

    /// <summary>
    /// Clamped at zero, so an extra release cannot leave a negative count that would cancel a later
    /// lock.
    /// </summary>
    public void DecRefLock()
    {
        refLockCount--;
        if (refLockCount < 0)
        {
            refLockCount = 0;
        }
    }

    public void IncRefTouchLock()
    {
        touchLockCount++;
    }

    public void DecRefTouchLock()
    {
        touchLockCount--;
        if (touchLockCount < 0)
        {
            touchLockCount = 0;
        }
    }

    /// <summary>
    /// Shows the chosen room's front and the other room's back. For example, true shows
    /// PlayRoomFront and BathRoomBack and hides the other two. Null pieces are skipped.
    /// </summary>
    public void ChangeRoom(bool playRoom)
    {
        if (playRoom)
        {
            if (PlayRoomFront != null)
            {
                PlayRoomFront.SetActive(true);
            }

            if (PlayRoomBack != null)
            {
                PlayRoomBack.SetActive(false);
            }

            if (BathRoomFront != null)
            {
                BathRoomFront.SetActive(false);
            }

            if (BathRoomBack != null)
            {
                BathRoomBack.SetActive(true);
            }
        }
        else
        {
            if (PlayRoomFront != null)
            {
                PlayRoomFront.SetActive(false);
            }

            if (PlayRoomBack != null)
            {
                PlayRoomBack.SetActive(true);
            }

            if (BathRoomFront != null)
            {
                BathRoomFront.SetActive(true);
            }

            if (BathRoomBack != null)
            {
                BathRoomBack.SetActive(false);
            }
        }

        playRoomFlag = playRoom;
    }

    /// <summary>
    /// 場所が変更された時のハンドラ.
    /// </summary>
    protected override void OnChangePosition()
    {
        Clear();
    }

    /// <summary>
    /// 回転が変更された時のハンドラ.
    /// </summary>
    protected override void OnChangeTurn()
    {
        Clear();
    }

    /// <summary>
    /// 使用終了.
    /// </summary>
    public void Finish(int useFlag, Character chara, int index)
    {
        used &= ~useFlag;

        if (charaList.Contains(chara))
        {
            charaList.Remove(chara);
        }

        if (charaWaitList.Contains(chara))
        {
            charaWaitList.Remove(chara);
        }

        SetReadyFlag(index, Kind.NONE);
        if (used == 0)
        {
            StopBGM();
        }
    }

    public bool IsState(State check)
    {
        if (Astate == check)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 利用チェック.
    /// </summary>
    protected override Param IsUsable(Character chara)
    {
        int[] random = new int[entryPoints.Length];
        for(int j = 0; j < random.Length; j++)
        {
            random[j] = j;
        }
        for(int i = 0; i < random.Length; i++)
        {
            // Each slot swaps with any slot in the array, itself included.
            int r = Random.Range(0, random.Length);
            //value swap 
            int tmp = random[i];
            random[i] = random[r];
            random[r] = tmp;
        }

        Vector3 ctrPos = chara.transform.localPosition - transform.localPosition;
        for(int j = 0; j < entryPoints.Length; j++ )
        {
            int index = random[j];
            Vector3 entryPoint = RevisionTurn(entryPoints[index]);	// 入り口位置.

            int usedFlag = 1<<index;

            // 使用済みかどうか.
            if((usedFlag & used)!=0) continue;

            // 距離判定.
            float distSqr = new Vector2((entryPoint-ctrPos).x, (entryPoint-ctrPos).y).sqrMagnitude;
            if(distSqr>1.5f) continue;

            used |= usedFlag;
            RoutineParam param = new RoutineParam();
            param.kind = Kind.NONE;
            param.index = index;
            param.useFlag = usedFlag;
            param.entryPoint = TransformPoint(entryPoints[index]);  
            param.actionType = ActionType.IN;
            param.inPoints = TransformPoint(inPoints);  
            param.outPoints = TransformPoint(outPoints);  

            // Entry 5 starts its route with FLOOR_BOOTS instead of IN.
            if (index == 5)
            {
                param.actionType = ActionType.FLOOR_BOOTS;
            }

            if (!charaList.Contains(chara))
            {
                charaList.Add(chara);
            }

            return CreateParam(CharacterState.Decoparts_Xmas16TreeHouse, param);
        }

        return null;
    }

    /// <summary>
    /// False when nothing is claimed or only entry 5 (1&lt;&lt;5 = 32) is, so the floor-boots entry
    /// alone lets the roof close as if empty.
    /// </summary>
    private bool CheckEnter()
    {
        if (used == 0 || used == 32)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Acts only from READY with no touch lock, raising fadeOutFlag and starting the music;
    /// otherwise it returns false and changes nothing. If the roof is already open it takes the
    /// CHANGE_*_1 path, which closes the roof, swaps rooms and reopens. Otherwise the CHANGE_*_0
    /// path just fades the closed roof away. P1 states are chosen when playRoomFlag is false.
    /// </summary>
    private bool EnterDeco()
    {
        if ((int)Astate == (int)State.READY && touchLockCount == 0)
        {
            fadeOutFlag = true;  
            PlayBGM(true);
            if (RoofClose != null && RoofClose.gameObject.activeInHierarchy == false)
            {
                if (!playRoomFlag)
                {
                    Astate = State.CHANGE_P1_1;
                }
                else
                {
                    Astate = State.CHANGE_P2_1;
                }

                return true;
            }
            
            if (!playRoomFlag)
            {
                Astate = State.CHANGE_P1_0;
            }
            else
            {
                Astate = State.CHANGE_P2_0;
            }

            return true;
        }

        return false;
    }

    protected override void Update()
    {
        base.Update();

        for (int i = 0; i < lightList.Count; i++)
        {
            lightList[i].Update();
        }

        // Snow falls while any entry, entry 5 included, is claimed.
        if (used != 0)
        {
            SnowParticleEmit(true);
        }
        else
        {
            SnowParticleEmit(false);
        }
     
        switch (Astate)
        {
        case State.READY:
            ExecStateReady();
            break;
        case State.CLOSE:
            ExecStateClose();
            break;

        case State.CHANGE_P1_0:
            ExecStateChangeP1_0();
            break;
        case State.CHANGE_P1_1:
            ExecStateChangeP1_1();
            break;
        case State.CHANGE_P1_2:
            ExecStateChangeP1_2();
            break;
        case State.CHANGE_P1_3:
            ExecStateChangeP1_3();
            break;

        case State.CHANGE_P2_0:
            ExecStateChangeP2_0();
            break;
        case State.CHANGE_P2_1:
            ExecStateChangeP2_1();
            break;
        case State.CHANGE_P2_2:
            ExecStateChangeP2_2();
            break;
        case State.CHANGE_P2_3:
            ExecStateChangeP2_3();
            break;
        default:
            break;
        }
    }

    // タップしたら実行.
    public override void TapAction()
    {
        // Runs the base tap handling first; a tap then starts a roof sequence only when CheckEnter
        // holds, and with the roof open this swaps rooms.
        base.TapAction();

        if (CheckEnter())
        {
            EnterDeco();
        }
    }

    /// <summary>
    /// Unoccupied with the roof hidden or not fully opaque: show it and fade it in through CLOSE.
    /// Occupied with the roof fully opaque: open it through EnterDeco, so arriving characters open
    /// the roof without a tap.
    /// </summary>
    private void ExecStateReady()
    {  
        if (CheckEnter() == false)
        {
            if (RoofClose.gameObject.activeInHierarchy == false || RoofClose.color.a < 1.0f)
            {
                RoofClose.gameObject.SetActive(true);
                Astate = State.CLOSE;
            }
        }
        else if (RoofClose.gameObject.activeInHierarchy)
        {
            if (RoofClose.color.a >= 1.0f)
            {
                if (EnterDeco())
                {
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Alpha rises by deltaTime, so a roof at 0 takes about one second to close before returning to
    /// READY.
    /// </summary>
    private void ExecStateClose()
    {
        if (RoofClose != null)
        {
            Color col = RoofClose.color;
            col.a += Time.deltaTime;
            if (col.a >= 1.0f)
            {
                col.a = 1.0f;
                Astate = State.READY;
            }
            RoofClose.color = col;
        }
    }

    /// <summary>
    /// Fades the roof out at 1 per second; at zero it hides the roof and jumps to CHANGE_P1_3,
    /// skipping any room switch.
    /// </summary>
    private void ExecStateChangeP1_0()
    {
        if (RoofClose != null)
        {
            Color col = RoofClose.color;
            col.a -= Time.deltaTime;
            if (col.a <= 0.0f)
            {
                col.a = 0.0f;
                fadeOutFlag = false;
                RoofClose.gameObject.SetActive(false);
                Astate = State.CHANGE_P1_3;
            }
            RoofClose.color = col;
        }
    }

    /// <summary>
    /// One-frame setup: shows the other room, turns on RoofOpen and puts RoofClose back at alpha 0
    /// for CHANGE_P1_2 to fade in.
    /// </summary>
    private void ExecStateChangeP1_1()
    {
        ChangeRoom(false);
        if (RoofOpen != null) {RoofOpen.gameObject.SetActive(true);}
        if (RoofClose != null) 
        {
            Color col = RoofClose.color;
            col.a = 0.0f;
            RoofClose.color = col;
            RoofClose.gameObject.SetActive(true);
        }
        Astate = State.CHANGE_P1_2;
    }

    /// <summary>
    /// Once the roof is fully opaque (about 0.67 s at speed 1.5), the play room is switched in
    /// behind it.
    /// </summary>
    private void ExecStateChangeP1_2()
    {
        if (UpdateRoof(false))
        {
            fadeOutFlag = false;
            ChangeRoom(true);
            Astate = State.CHANGE_P1_3;
        }
    }

    /// <summary>
    /// Holds the roof closed while a room lock is held or a character is bound to the other room,
    /// then fades it open. After the first fading frame the checks are skipped, so a lock taken
    /// mid-fade does not stop the roof half open. Arriving from CHANGE_P1_0 the alpha is already 0,
    /// so this ends on its first fading frame.
    /// </summary>
    private void ExecStateChangeP1_3()
    {
        if (!fadeInFlag)
        {
            // ルームロックがかかっている場合.
            if(CheckRecLock())
            {
                return;
            }

            // もう一つの場所に誰かいる場合
            if(CheckAnotherRoom())
            {
                return;
            }
        }

        fadeInFlag = true;
        if (UpdateRoof(true))
        {
            fadeInFlag = false;
            Astate = State.READY;
        }
    }

    /// <summary>
    /// Same as CHANGE_P1_0, leading to CHANGE_P2_3.
    /// </summary>
    private void ExecStateChangeP2_0()
    {
        if (RoofClose != null)
        {
            Color col = RoofClose.color;
            col.a -= Time.deltaTime;
            if (col.a <= 0.0f)
            {
                col.a = 0.0f;
                fadeOutFlag = false;
                RoofClose.gameObject.SetActive(false);
                Astate = State.CHANGE_P2_3;
            }
            RoofClose.color = col;
        }
    }

    /// <summary>
    /// Mirror of CHANGE_P1_1: the play room is shown first, and CHANGE_P2_2 switches to the other
    /// room under the closed roof.
    /// </summary>
    private void ExecStateChangeP2_1()
    {
        ChangeRoom(true);
        if (RoofOpen != null) {RoofOpen.gameObject.SetActive(true);}
        if (RoofClose != null) 
        {
            Color col = RoofClose.color;
            col.a = 0.0f;
            RoofClose.color = col;
            RoofClose.gameObject.SetActive(true);
        }
        Astate = State.CHANGE_P2_2;
    }

    private void ExecStateChangeP2_2()
    {
        if (UpdateRoof(false))
        {
            fadeOutFlag = false;
            ChangeRoom(false);
            Astate = State.CHANGE_P2_3;
        }
    }

    /// <summary>
    /// Same hold-then-open logic as CHANGE_P1_3.
    /// </summary>
    private void ExecStateChangeP2_3()
    {
        if (!fadeInFlag)
        {
            // ルームロックがかかっている場合.
            if(CheckRecLock())
            {
                return;
            }

            // もう一つの場所に誰かいる場合
            if(CheckAnotherRoom())
            {
                return;
            }
        }

        fadeInFlag = true;
        if (UpdateRoof(true))
        {
            fadeInFlag = false;
            Astate = State.READY;
        }
    }

    /// <summary>
    /// Moves RoofClose alpha by deltaTime times speed, up when closing and down when opening, and
    /// returns true on the frame the end is passed. The alpha is stored unclamped. On completion
    /// the roof object is activated when closed and deactivated when open. Without RoofClose it
    /// never reports done.
    /// </summary>
    private bool UpdateRoof(bool open, float speed = 1.5f)
    {
        bool isDone = false;
        if (RoofClose != null)
        {
            Color col = RoofClose.color;
            if (!open)
            {
                col.a += Time.deltaTime * speed;
                if (col.a >= 1.0f)
                {
                    isDone = true;
                }
            }
            else
            {
                col.a -= Time.deltaTime * speed;
                if (col.a <= 0.0f)
                {
                    isDone = true;
                }
            }
            RoofClose.color = col;
        }

        if (isDone)
        {
            if (!open)
            {
                if (RoofClose != null) {RoofClose.gameObject.SetActive(true);}
            }
            else
            {
                if (RoofClose != null) {RoofClose.gameObject.SetActive(false);}
            }   
            return true;
        }

        return false;
    }

    /// <summary>
    /// CLOSE fades the roof in. In each CHANGE group, _0 fades the roof away and goes to _3, while
    /// _1 to _3 swap rooms and reopen. NUM counts the states.
    /// </summary>
    public enum State
    {
        READY,
        CLOSE,

        CHANGE_P1_0,
        CHANGE_P1_1,
        CHANGE_P1_2,
        CHANGE_P1_3,

        CHANGE_P2_0,
        CHANGE_P2_1,
        CHANGE_P2_2,
        CHANGE_P2_3,

        NUM,
    }

    /// <summary>
    /// Kept per entry in readyFlag; NONE is what Clear and Finish leave, and P1 and P2 bind an
    /// entry to one room for CheckAnotherRoom.
    /// </summary>
    public enum Kind
    {
        NONE = 0,
        FLOOR,
        P1,
        P2,
        NUM,
    }

    /// <summary>
    /// IsUsable starts routes with IN or FLOOR_BOOTS; GetRouteParam matches P1_ values in the play
    /// room and P2_ values in the other room.
    /// </summary>
    public enum ActionType
    {
        IN = 0,
        OUT,
        FLOOR_BOOTS,

        P1_TABLE1,
        P1_TABLE2,
        P1_BOX,
        P1_TREE1,
        P1_TREE2,

        P2_LAG1,
        P2_LAG2,
        P2_BED,
        P2_BOOTS1,
        P2_BOOTS2,

        CHANGE,
        NUM,
    }

    // 接近ルートのパラメータ.
    public class RoutineParam
    {
        public Kind kind;
        /// <summary>
        /// Point fields are world space, converted with TransformPoint when IsUsable builds this.
        /// </summary>
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public Vector3[] inPoints;
        public Vector3[] outPoints;
        public ActionType actionType;
        // デコパーツ内使用位置のインデックス.
        public int index;
        // 使用位置を示すフラグ.
        public int useFlag;
    }

    // 接近ルートのパラメータ.
    [System.Serializable]
    public class RouteParam
    {
        public Kind kind;
        public ActionType type;
        public Vector3[] path;
        public Vector3 point;
    }

    /// <summary>
    /// Flicker for one light sprite. An idle light starts with a 2 in 100 chance per Update:
    /// Random.Range(0, 100) gives 0 to 99, and 0 or 1 pass. Time then runs 0 to timeMax and back,
    /// lerping toward half alpha. Once started it keeps pulsing until Clear restores the original
    /// color.
    /// </summary>
    public class LightParam
    {
        public exSprite sprite;
        public float time;
        public float timeMax;
        public bool play;
        public Color defColor;
        public Color targetColor;
        public bool reverse;

        public void Init(exSprite spr)
        {
            sprite = spr;
            defColor = sprite.color;
            targetColor = defColor;
            // The target keeps the sprite's own RGB and only lowers alpha to 0.5.
            targetColor.a = 0.5f;
            Clear();
        }

        public void Clear()
        {
            time = 0;
            timeMax = 1.0f;
            play = false;
            reverse = false;
            sprite.color = defColor;
        }
        
        public void Update()
        {
            if (!play)
            {
                if (Random.Range(0, 100) <= 1)
                {
                    time = 0;
                    play = true;
                    sprite.color = defColor;
                }

                return;
            }

            if (!reverse)
            {
                time += Time.deltaTime;
                if (time >= timeMax)
                {
                    time = timeMax;
                    reverse = true;
                }
            }
            else
            {
                time -= Time.deltaTime;
                if (time <= 0)
                {
                    time = 0;
                    reverse = false;
                }
            }

            if (sprite != null)
            {
                // time/timeMax runs 0 to 1; at 0.25 s with timeMax 1, alpha is a quarter of the
                // way from the original to 0.5.
                sprite.color = Color.Lerp(defColor, targetColor, time / timeMax);
            }
        }
    }
}
