/*
 * Keeps one Ferris wheel gondola's riders, seats and get-off permission. Riders are added with
 * GetOn and removed with GetOff. A seat comes from AcquireSeat, which sets a bit in the useSeat
 * mask, and goes back through ReleaseSeat. Each frame, Update counts laps from the rising edges of
 * the parent Ferris's get-off signal. EnabledGetOff turns true only once the required number of
 * laps is done. Update also refreshes whether any rider is glad.
 */
using UnityEngine;
using System.Collections.Generic;

//-------------------------------------------------------------------------------
//  【ゴンドラ】	 
//
//-------------------------------------------------------------------------------



//---------------------------------------------------------------
//		【ゴンドラ】	
//---------------------------------------------------------------
public class FerrisGondola : MonoBehaviour {
    //---------------------------------------------------------------
    //		プロパティ
    //---------------------------------------------------------------
    public class Seat {
        /// <summary>
        /// Seat position on the wheel, already run through RevisionTurn for the current turn state.
        /// </summary>
        public Vector3	offset;
        public int		index;
        public bool		front;
        public bool     left;
    }
    /// <summary>
    /// Taken from the parent transform in Awake, so each gondola must sit directly under a Ferris
    /// object.
    /// </summary>
    Ferris						ferris;
    List<CharacterState_Decoparts_Ferris> charas = new List<CharacterState_Decoparts_Ferris> ();

    [SerializeField] private float		angle;				// ゴンドラの角度
    public bool OnChara { get { return charas.Count>0; } }

    public bool ExistGladChara { get; private set; }
    /// <summary>
    /// Bit i is set while seat i of ferris.pointsOnGondora is taken. Seat indexes are masked with
    /// &amp;31 when bits are set or cleared.
    /// </summary>
    int								useSeat;
    bool							enableGetOff;
    [SerializeField]int				getOffLaps = 1;
    /// <summary>
    /// Rising edges of the get-off signal counted since the last GetOn, compared against
    /// getOffLaps.
    /// </summary>
    int								laps;
    bool							beforeGetOff;

    //---------------------------------------------------------------
    //		関数
    //---------------------------------------------------------------
    void Awake() {
        ferris = transform.parent.GetComponent<Ferris>();
    }

   

    /// <summary>
    /// チャラとか混じってて面倒だったので追加
    /// 一括でオブジェクト内すべてのスプライトを対象
    /// </summary>
   	public void SetSpriteScale( Vector2 scale ){
		foreach(exSprite spriteData in GetComponentsInChildren<exSprite>(true))
		{
			spriteData.scale = scale;
		}
	}
    public float Angle {
        get { return angle; }
        // C# % keeps the sign of the operand, so 370 becomes 10 but -30 stays -30.
        set { angle = value % 360; }
    }

    /// <summary>
    /// 空いてる席を取得する。
    /// </summary>
    public Seat AcquireSeat() {
        //ゴンドラの座席
        Vector3[]	points = ferris.pointsOnGondora;
        // Collects the indexes of free seats in its first max slots. For example, with 3 points
        // and useSeat 0b101, it ends as [1] with max 1.
        int[]		index = new int[points.Length];
        int			max = 0;

		//空いてる席を探す
        for(int i=0; i<points.Length; i++) {
            if((useSeat&(1<<i)) == 0)
                index[max++] = i;
        }
        // Returns null when every seat bit is set or there are no points.
        if(max <= 0)
            return null;

		//ランダムに座る場所を決める
        int j = index[Random.Range(0, max)];
		//使用フラグを上げる
        useSeat |= 1<<(j&31);

		//オフセットを決める
        Seat s		= new Seat();
        s.offset	= ferris.RevisionTurn(points[j]);
        s.index		= j;
		//どの方向に座ってるのかを決める
        s.front		= Character.IsFront(ferris.sitDirection[j]);
        // The side is flipped by XOR when the wheel is turned, so the rider mirrors along with the
        // wheel.
        s.left		= Character.IsLeft(ferris.sitDirection[j]) ^ ferris.IsTurned();
        return s;
    }

    //席を開放する
    public void ReleaseSeat(Seat seat) {
        useSeat &= ~(1<<(seat.index&31));
    }

    //ゴンドライベント登録と開始
    public void GetOn( CharacterState_Decoparts_Ferris chara  ) {
        // Any new rider restarts the lap count for the whole gondola, including riders already
        // aboard.
        laps = 0;
        charas.Add(chara);
    }

    //ゴンドライベント終了と解除
	public void GetOff( CharacterState_Decoparts_Ferris chara, Seat seat ) {
        // 乗ってたやつ？
        if( charas.Remove(chara) && seat != null ) {
            // The seat is freed only if the character was actually aboard and a seat was given, so
            // a repeated GetOff does not clear a seat someone else reacquired.
            ReleaseSeat(seat);
        }
    }

    //座れる場所が開いたら加算し
    //最後の一周だけ降りれるように
    void Update() {
        bool b = ferris.EnabledGetOff(this);

        // Counts only the false-to-true change. Holding true over several frames adds one lap.
        if(b && !beforeGetOff)
            laps++;
        beforeGetOff = b;

        // With getOffLaps 2, the first rising edge sets laps to 1 and leaves this false. The
        // second sets laps to 2 and makes it true while the signal holds.
        enableGetOff = b && !(laps<getOffLaps);

        bool f = false;
        foreach(CharacterState_Decoparts_Ferris c in charas ) {
            f |= c.IsGlad;
            // Stops at the first glad rider, since the result can no longer change.
            if(f) break;
        }
        ExistGladChara = f;
    }


    /// <summary>
    /// 降りられるか
    /// </summary>
    /// <returns></returns>
    public bool EnabledGetOff() {return enableGetOff;}
    public void SetGetOffLaps(int getOfflaps) {
        // Clamped to at least 1, so getting off always waits for at least one rising edge after
        // boarding.
        getOffLaps = Mathf.Max(1, getOfflaps);
    }

    public bool IsEmpty(){return charas.Count == 0;}
}
