/*
 * Runs a group show on a tiered decoration. Characters claim numbered spots through IsUsable,
 * report sitting through SetSitDown and leave through Finish. Update drives a state machine from
 * READY through SITWAIT, BGMSTART and BGMPLAYING to FINISH. The first claim picks a Type that caps
 * both how many spots may be claimed and how many must be seated before the show starts. Once it
 * starts, lockFlag blocks new claims, the music stops and a sound effect plays for a fixed time.
 * After everyone leaves, Clear restores music, sprites and flags, and Cat sprites on the floor
 * children fade through SetHideCat and UpdateCat.
 */
using UnityEngine;

public class Hinadan2 : DecopartsManager
{
	public enum ActionType
	{
		SITAROUND,
        GUEST,
		SONG,
		MAINDANCE,
		BACKDANCE,
        SLEEP,
		NUM
	};

    public enum State
    {
        READY,
        SITWAIT,
        BGMSTART,
        BGMPLAYING,
        FINISH,
        NUM
    };

    /// <summary>
    /// NONE holds only between Clear and the first claim, where IsUsable replaces it.
    /// </summary>
    public enum Type
    {
        NONE,
        SIT,
        SLEEP,
        FULL,
        NUM
    };

	public class RoutineParam
	{
		public Vector3	 entryPoint;
		public Vector3	 actionPoint;
        public Vector3[] sleepPoint;
		public ActionType actionType;
        public int       index;
        public int       useFlag;
	};

	[SerializeField] public	Vector3[]	entryPoints;
	[SerializeField] public	Vector3[]	actionPoints;
    [SerializeField] public Vector3[] sleepPoints1;
    [SerializeField] public Vector3[] sleepPoints2;

	[SerializeField] private ActionType[] ActionTypes;
	// 汎用性をあげるために、ステートを変えられるように変更
	[SerializeField] private CharacterState	changeState = CharacterState.Decoparts_Hinadan2;
    [SerializeField] private ParticleEmitter sakuraParticle;

    private State state;
    private Type type;
    private bool lockFlag;
    /// <summary>
    /// Bit i set means entry point i was claimed through IsUsable; SITWAIT compares it with
    /// sitChair, which SetSitDown fills using the same bit positions.
    /// </summary>
    private int used;
    /// <summary>
    /// One timer shared by the states; it is zeroed on each move out of READY, SITWAIT and
    /// BGMSTART.
    /// </summary>
    private float waitTime;
    /// <summary>
    /// Only grows during READY, so the 5-second wait restarts each time another character sits;
    /// Clear sets it back to 0.
    /// </summary>
    private int catCount; //!< 現在座っている猫の数
    private int sitChair;
    private bool[] hideCat;
    private exSprite[] floor2Array;
    private exSprite[] floor3Array;
    private exSprite[] floor4Array;

    /// <summary>
    /// Returns to READY with no claims and no lock, and stops both show sound effects. It fades the
    /// main BGM back in if none is playing, makes every sprite named Cat opaque white, unhides all
    /// cats and stops the petals. It runs from Awake, from moving or turning the part, and at the
    /// end of FINISH.
    /// </summary>
    private void Clear()
    {
        state = State.READY;
        type = Type.NONE;
        lockFlag = false;
        used = 0;
        waitTime = 0.0f;
        catCount = 0;
        sitChair = 0;

        // All sound steps are skipped when no SoundManager instance exists.
        if (EL_Singleton<SoundManager>.GetInstance() != null) {
            EL_Singleton<SoundManager>.GetInstance().StopSE(SoundManager.SE.HINADAN21);
            EL_Singleton<SoundManager>.GetInstance().StopSE(SoundManager.SE.HINADAN22);
            if (EL_Singleton<SoundManager>.GetInstance().getCurrentBGM() == null) {
                EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1f, SoundManager.GetMainBGM());
            }
        }
        if (floor2Array != null) {
            for (int j = 0; j < floor2Array.Length; ++j) {
                if (floor2Array[j].name.StartsWith("Cat")) {
                    floor2Array[j].color = Color.white;
                }
            }
        }

        if (floor3Array != null) {
            for (int j = 0; j < floor3Array.Length; ++j) {
                if (floor3Array[j].name.StartsWith("Cat")) {
                    floor3Array[j].color = Color.white;
                }
            }
        }

        if (floor4Array != null) {
            for (int j = 0; j < floor4Array.Length; ++j) {
                if (floor4Array[j].name.StartsWith("Cat")) {
                    floor4Array[j].color = Color.white;
                }
            }
        }

        if (hideCat != null) {
            for (int j = 0; j < hideCat.Length; ++j) {
                hideCat[j] = false;
            }
        }
        
        if (sakuraParticle != null) {
            sakuraParticle.emit = false;
        }
    }

	public override Vector3[] GetEntryPoints (){
		return RevisionTurn( entryPoints );
	}

	// Use this for initialization
	protected override void Awake () {
		base.Awake();
		// hideCat gets one flag per entry point; with no entry points it stays null.
		if (entryPoints != null && entryPoints.Length >= 1) {
			hideCat = new bool[entryPoints.Length];
		}
        
        // Sprites under each floor child are spread in z by 0.01 steps: with 5 sprites, index 0
        // gets -0.05 and index 4 gets -0.01.
        Transform floor2 = transform.FindChild("Floor2");
        if (floor2 != null)
        {
            floor2Array = floor2.GetComponentsInChildren<exSprite>();
            if (floor2Array != null)
            {
                for (int j = 0; j < floor2Array.Length; ++j)
                {
                    floor2Array[j].transform.localPosition = new Vector3(0f, 0f, -0.01f * (floor2Array.Length - j));
                }
            }
        }

        Transform floor3 = transform.FindChild("Floor3");
        if (floor3 != null)
        {
            floor3Array = floor3.GetComponentsInChildren<exSprite>();
            if (floor3Array != null)
            {
                for (int j = 0; j < floor3Array.Length; ++j)
                {
                    floor3Array[j].transform.localPosition = new Vector3(0f, 0f, -0.01f * (floor3Array.Length - j));
                }
            }
        }

        Transform floor4 = transform.FindChild("Floor4");
        if (floor4 != null)
        {
            floor4Array = floor4.GetComponentsInChildren<exSprite>();
            if (floor4Array != null)
            {
                for (int j = 0; j < floor4Array.Length; ++j)
                {
                    floor4Array[j].transform.localPosition = new Vector3(0f, 0f, -0.01f * (floor4Array.Length - j));
                }
            }
        }
        
        // ZSettings must follow the floor lookups, since it reads those sprite positions through
        // GetCatObj.
        this.ZSettings();
        this.Clear();
        
        SoundDelayLoad(SEClips.SE289);
        SoundDelayLoad(SEClips.SE290);
	}
    
    /// <summary>
    /// Maps spot indexes 0 to 9 to fixed sprites on floors 4, 3 and 2, and any other index to null.
    /// It expects those floor arrays to exist and to reach index 4 where used.
    /// </summary>
    private exSprite GetCatObj(int index)
    {
        if (index == 0) return floor4Array[1];
        if (index == 1) return floor4Array[3];
        if (index == 2) return floor3Array[2];
        if (index == 3) return floor3Array[0];
        if (index == 4) return floor3Array[4];
        if (index == 5) return floor2Array[2];
        if (index == 6) return floor2Array[1];
        if (index == 7) return floor2Array[3];
        if (index == 8) return floor2Array[0];
        if (index == 9) return floor2Array[4];
        return (null);
    }
    
    private void ZSettings()
    {
        // 座る予定の猫のZ座標をあわせる
        for (int i = 0; i < actionPoints.Length; ++i) {
            exSprite catObj = this.GetCatObj(i);
            if (catObj != null) {
                // The spot's z becomes the sprite's z plus its parent's: a sprite at -0.03 under a
                // floor at -0.2 gives -0.23. Spots from index 10 up keep their z.
                actionPoints[i].z = catObj.transform.localPosition.z;
                if (catObj.transform.parent != null) {
                    actionPoints[i].z = actionPoints[i].z + catObj.transform.parent.localPosition.z;
                }
            }
        }
    }
    
    private void UpdateCat()
    {
        exSprite catObj = null;
        Color color = Color.white;
        
        // Alpha moves 10 per second toward 0 for hidden cats and toward 1 for shown ones, so a
        // full fade takes 0.1 s.
        for (int i = 0; i < hideCat.Length && i < actionPoints.Length; ++i) {
            catObj = this.GetCatObj(i);
            if (catObj == null) {
                continue;
            }
            
            color = catObj.color;
            if (hideCat[i] == true) {
                color.a = color.a - (Time.deltaTime * 10.0f);
                if (color.a <= 0.0f) {
                    color.a = 0.0f;
                }
            } else {
                color.a = color.a + (Time.deltaTime * 10.0f);
                if (color.a >= 1.0f) {
                    color.a = 1.0f;
                }
            }
            catObj.color = color;
        }
    }

    public void SetHideCat(int index, bool flag)
    {
        // index is an entry point index and must be below hideCat.Length.
        hideCat[index] = flag;
    }
    
    protected override void OnChangePosition()
    {
        this.Clear();
    }
    protected override void OnChangeTurn()
    {
        this.Clear();
    }
    
    public void Finish(int useFlag)
    {
        // useFlag is the mask from RoutineParam.useFlag; FINISH waits until these calls bring used
        // back to 0.
        used &= ~useFlag;
    }
    
    private int GetUseTotal()
    {
        int count = 0;
        // Counts set bits 0 to 30, so used 0b1011 gives 3.
        for (int i = 0; i <= 30; ++i) {
            int bit = 1 << i;
            if ((bit & used) != 0) {
                count++;
            }
        }
        return count;
    }
    
    private int GetSitTotal()
    {
        int count = 0;
        for (int i = 0; i <= 30; ++i) {
            int bit = 1 << i;
            if ((bit & sitChair) != 0) {
                count++;
            }
        }
        return count;
    }
    
    /// <summary>
    /// useBit is a bit position masked to 0–31, not a mask: 3 sets or clears value 8 in sitChair.
    /// </summary>
    public void SetSitDown(int useBit, bool flag)
    {
        if (flag == true) {
            sitChair = sitChair | (1 << (useBit & 0x1f));
        } else {
            sitChair = sitChair & ~(1 << (useBit & 0x1f));
        }
    }

    public bool IsState(State check)
    {
        if (state == check) {
            return true;
        }
        return (false);
    }
    
	protected override DecopartsManager.Param IsUsable(Character chara) {
        // Once a show starts, no new character may join until Clear.
        if (lockFlag == true) {
            return null;
        }
        
        int useCount = 0;
	    Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
	    for (int i = 0; i < entryPoints.Length; ++i) {
            Vector3 entryPoint = RevisionTurn(entryPoints[i]);
            int bit = 1 << i;
            
            if ((bit & used) != 0) {
                continue;
            }
            
            // Only x and y count; a squared distance over 0.5, about 0.71 units, skips the spot.
            Vector3 distance = entryPoint - charaPos;
            Vector2 distanceXY = new Vector2(distance.x, distance.y);
            float sqrLength = distanceXY.sqrMagnitude; 
            
            if (sqrLength > 0.5f) {
                continue;
            }
            
            // The first claimer fixes the type for the round: Random.Range(0, 100) gives 0–99, so
            // 0–10 (11%) is SLEEP, 11–50 (40%) is SIT and 51–99 (49%) is FULL.
            if (used == 0) {
                int random = Random.Range(0, 100);
                if (random <= 10) {
                    type = Type.SLEEP;
                } else if (random <= 50) {
                    type = Type.SIT;
                } else {
                    type = Type.FULL;
                }
            } else {
                // Later claimers are refused once the claimed count reaches the type's cap: 1 for
                // SLEEP, 10 for SIT, 18 for FULL.
                useCount = this.GetUseTotal();
                
                if (type == Type.SLEEP && useCount >= 1) {
                    return (null);
                }
                if (type == Type.SIT && useCount >= 10) {
                    return (null);
                }
                if (type == Type.FULL && useCount >= 18) {
                    return (null);
                }
            }

            used |= bit;

            RoutineParam param = new RoutineParam();
            param.index = i;
            param.useFlag = bit;

            if (type == Type.FULL) {
            	param.entryPoint = TransformPoint( entryPoints[i] );
                param.actionPoint = TransformPoint(actionPoints[i]);
                param.actionType = ActionTypes[i];
            }
            if (type == Type.SIT) {
            	param.entryPoint = TransformPoint( entryPoints[i] );
                param.actionPoint = TransformPoint(actionPoints[i]);
                param.actionType = ActionType.SITAROUND;
            }
            // SLEEP sends the character to entry and action point 8 and to sleepPoints1[0] and [1]
            // whichever spot was claimed, so those entries must exist. The claimed bit is still i.
            if (type == Type.SLEEP) {
            	param.entryPoint = TransformPoint( entryPoints[8] );
                param.actionPoint = TransformPoint(actionPoints[8]);
                param.actionType = ActionType.SLEEP;
                param.sleepPoint = new Vector3[2];
                param.sleepPoint[0] = TransformPoint(sleepPoints1[0]);
                param.sleepPoint[1] = TransformPoint(sleepPoints1[1]);
            }
            
			return CreateParam(changeState, param);
		}

		return (null);
	}

    protected override void Update()
    {
        base.Update();
        
        // One handler runs per frame for the current state, and UpdateCat runs after it in every
        // state.
        switch (state) {
        case State.READY:
            this.ExecStateReady();
            break;
        case State.SITWAIT:
            this.ExecStateSitWait();
            break;
        case State.BGMSTART:
            this.ExecStateBGMStart();
            break;
        case State.BGMPLAYING:
            this.ExecStateBGMPlaying();
            break;
        case State.FINISH:
            this.ExecStateFinish();
            break;
        }
        
        this.UpdateCat();
    }
    
    /// <summary>
    /// True when the seated count reaches the same cap IsUsable applies to the current type.
    /// </summary>
    private bool GetReady()
    {
        if (type == Type.SLEEP) {
            if (this.GetSitTotal() >= 1) {
                return (true);
            }
        } else if (type == Type.SIT) {
            if (this.GetSitTotal() >= 10) {
                return (true);
            }
        } else {
            if (this.GetSitTotal() >= 18) {
                return (true);
            }
        }
        return (false);
    }
    
    private void ExecStateReady()
    {
        // Starts at once when the cap is reached. Otherwise, once someone sits, it waits 5 s from
        // the last rise in the seated count: sits at t=0 and t=3 lock the show at t=8 if nobody
        // else sits.
        if (this.GetReady() == true) {
            waitTime = 0f;
            lockFlag = true;
            state = State.SITWAIT;
        } else if (this.GetSitTotal() >= 1) {
            if (catCount < this.GetSitTotal()) {
                catCount = this.GetSitTotal();
                waitTime = 0f;
            }
            
            waitTime += Time.deltaTime;
            if (waitTime >= 5.0f) {
                waitTime = 0f;
                lockFlag = true;
                state = State.SITWAIT;
            }
        } else {
            waitTime = 0f;
        }
    }
    
    private void ExecStateSitWait()
    {
        // Waits until every claimed spot also has its sitting bit, so characters who claimed
        // before the lock are seated before the music stops; petals start only for SIT.
        if (sitChair == used) {
            EL_Singleton<SoundManager>.GetInstance().StopBGM();
            if (type == Type.SIT && sakuraParticle != null) {
                sakuraParticle.emit = true;
            }
            waitTime = 0f;
            state = State.BGMSTART;
        }
    }
    
    private void ExecStateBGMStart()
    {
        // FULL plays HINADAN21 and the other types HINADAN22; Clear stops both.
        if (type == Type.FULL) {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.HINADAN21, -1);
        } else {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.HINADAN22, -1);
        }
        waitTime = 0f;
        state = State.BGMPLAYING;
    }
    
    private void ExecStateBGMPlaying()
    {
        // The show lasts 42.631 s for FULL and 20.845 s otherwise, counted from BGMSTART.
        waitTime += Time.deltaTime;
        if (type == Type.FULL) {
            if (waitTime < 42.631f) {
                return;
            }
        } else {
            if (waitTime < 20.845f) {
                return;
            }
        }
        state = State.FINISH;
    }
    
    private void ExecStateFinish()
    {
        // Waits for every participant's Finish before stopping the petals; once waitTime reaches
        // 3, Clear returns the part to READY.
        if (used == 0) {
            if (sakuraParticle != null) {
                sakuraParticle.emit = false;
            }
            waitTime += Time.deltaTime;
            if (waitTime >= 3f) {
                this.Clear();
            }
        }
    }
};
