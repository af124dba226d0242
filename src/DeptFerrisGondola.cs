/*
 * Tracks one gondola's riders and seats. Seats are a bitmask over DeptFerris.pointsOnGondora, and
 * the Angle is written each frame by DeptFerrisView. Update counts passes through the owner's
 * get-off window, so riders may leave only after the chosen number of laps.
 */
using UnityEngine;

public class DeptFerrisGondola : MonoBehaviour {
	DeptFerris deptFerris;
	[SerializeField]float angle;
	int useSeat = 0;
	bool enableGetOff = false;
	int laps = 0;
	[SerializeField]int getOffLaps = 1;
	bool beforeGetOff = false;
	public class Seat {
		public Vector3 offset;
		public int index;
		public bool front;
		public bool left;
	}
	System.Collections.Generic.List<CharacterState_Decoparts_DeptFerris> charas = 
		new System.Collections.Generic.List<CharacterState_Decoparts_DeptFerris>();
	public bool OnChara {
		get { return charas.Count > 0; } 
	}
	private void Awake() {
		deptFerris = transform.parent.GetComponent<DeptFerris> ();
	}
	public void SetSpriteScale( Vector2 scale){
		exSprite[] sprites = GetComponentsInChildren<exSprite>(true);
		foreach(var sprite in sprites){
			sprite.scale = scale;
		}
	}
	public float Angle {
		get { return angle; }
		// C# % keeps the sign, so an angle of -95 stays -95 and can fall inside the owner's
		// negative get-on window.
		set { angle = value % 360f; }
	}
	public Seat AcquireSeat() {
		Vector3[] seatPoints = deptFerris.pointsOnGondora;
		int[] availableSits = new int[seatPoints.Length];
		int numAvailableSit = 0;
		for (int i = 0; i < seatPoints.Length; i++) {
			if ((useSeat & (1 << i)) == 0) {
				availableSits [numAvailableSit++] = i; 
			}
		}
		if (numAvailableSit <= 0) {
			return null; 
		}
		// Picks uniformly among the free seat indices; masking the shift with 0x1f keeps it within
		// the 32 bits of useSeat.
		int index = availableSits [UnityEngine.Random.Range (0, numAvailableSit)];
		useSeat |= 1 << (index&0x1f);
		Seat seat = new Seat ();
		seat.offset = deptFerris.RevisionTurn (seatPoints [index]);
		seat.index = index;
		seat.front = Character.IsFront (deptFerris.sitDirection [index]);
	    // The seat side flips when the owner is turned.
	    seat.left = Character.IsLeft(deptFerris.sitDirection [index]) ^ deptFerris.IsTurned ();
		return seat;
	}
	public void ReleaseSeat(Seat seat) {
		useSeat &= ~(1 << (seat.index&0x1f));
	}
	public void GetOn(CharacterState_Decoparts_DeptFerris chara) {
		laps = 0; 
		charas.Add (chara);
	}
	public void GetOff(CharacterState_Decoparts_DeptFerris chara, Seat seat) {
		if (charas.Remove (chara) == false) {
			return;
		}
		if (seat == null) {
			return;
		}
		ReleaseSeat (seat);
	}
	public bool ExistGladChara { get; private set; }
	private void Update() {
		bool enabledGetOff = deptFerris.EnabledGetOff (this);
		// A lap is counted only on the frame the gondola enters the window. With getOffLaps 2, the
		// first pass gives laps 1 and stays closed, and the second pass opens it.
		if (enabledGetOff && beforeGetOff == false) {
			++laps; 
		}
		beforeGetOff = enabledGetOff;
		enableGetOff = enabledGetOff && !(laps < getOffLaps);
		{
			bool exist = false;
			foreach (var chara in charas) {
				exist |= chara.IsGlad;
				if (exist) {
					break; 
				}
			}
			ExistGladChara = exist;
		}
	}
	public bool EnabledGetOff() {
		return enableGetOff;
	}
	public void SetGetOffLaps(int getOfflaps) {
		getOffLaps = Mathf.Max (1, getOfflaps);
	}
	public bool IsEmpty() {
		return charas.Count == 0;
	}
}
