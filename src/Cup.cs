/*
 * Drives one rotating cup of a ride that belongs to the CoffeeCup component on its grandparent.
 * Riders get random free seats through Assign and give them up through Release, with seats tracked
 * as bits in sitBits. ResetSitParam re-rolls the seat count, speed and seat spacing. Update
 * advances the spin angle, and UpdateTransform places the cup on its orbit and swaps its sprites
 * to the image definition nearest that angle. Riders inside are tracked in counter: the first to
 * enter restores the sliding parts and the last to leave compresses them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Cup : MonoBehaviour
{

	public float firstAngle;

	public int Limits
	{
		get;
		private set;
	}
	/// <summary>
	/// Last orientation set by UpdateTransform; GetSitPoint reuses it.
	/// </summary>
	private Quaternion rotate = Quaternion.identity;
	public exSprite[] sprites;
	private Vector3 offset;
	private Transform[] slideObjects;
	private Vector3[] slideObjectPositions;
	private int sitBits;
	/// <summary>
	/// Has the low Limits bits set, so Full means every seat is taken.
	/// </summary>
	private int allSitBits;
	private float sitAngleOffset;
	private float sitAngleInc;
	[SerializeField]
	public float velocity = 60.0f;
	private Vector2[] defaultScales;
	/// <summary>
	/// A static scratch list shared by all cups and cleared at the start of each Assign.
	/// </summary>
	private static List<int> tmp = new List<int>();
	private CoffeeCup coffeecup;
	private HashSet<CoffeeCup.RoutineParam> counter = new HashSet<CoffeeCup.RoutineParam>();
	/// <summary>
	/// Picks a random free seat. Example: Limits 3 and sitBits 0b101 leave only seat 1, so the mask
	/// becomes 0b111 and the cup is Full. With sitAngleOffset 200 and sitAngleInc 120, seat 2 gets
	/// (200 + 240) % 360 = 80.
	/// </summary>
	public bool Assign(CoffeeCup.RoutineParam param)
	{
		if (this.Full) return false;
		param.cup = this;
		tmp.Clear ();
		for (int i = 0; i < Limits; ++i) {
			if ((sitBits & 1 << i) == 0) {
				tmp.Add(i);
			}
		}
		int sitIndex = ArrayUtility_.RandomElement (tmp);
		sitBits |= 1 << (sitIndex & 31);
		param.sitIndex = sitIndex;
		param.sitAngleOffset = (sitAngleOffset + sitAngleInc * sitIndex) % 360.0f;
		
		return true;

	}

	public void Release(CoffeeCup.RoutineParam param)
	{
		sitBits &= ~(1 << (param.sitIndex & 31));
	}

	public bool Full
	{
		get { return sitBits == allSitBits; }
	}

	public bool Empty
	{
		get { return sitBits == 0; }
	}

	public bool HandshakeEnable
	{
		get; private set;
	}
	
	/// <summary>
	/// The integer Random.Range gives 1 to 4 seats, so Limits 3 makes allSitBits 7. The spacing
	/// uses integer division: 3 seats give 120, which is capped to 90 half the time.
	/// HandshakeEnable needs a speed magnitude of at most 30.
	/// </summary>
	public void ResetSitParam()
	{
		this.Limits = Random.Range (1, 5);
		sitBits = 0;
		allSitBits = (1 << this.Limits) - 1;
		sitAngleOffset = Random.Range (0, 360);
		velocity = ArrayUtility_.RandomElement (coffeecup.CupVelocity) * Util.SelectRandom (1, -1);
		HandshakeEnable = Mathf.Abs (velocity) <= 30.0f && Util.Percent (coffeecup.handShakePersent1);
		if (Util.Percent(50)) {
			sitAngleInc = Mathf.Min (90.0f, 360 / this.Limits);
		} else {
			sitAngleInc = 360 / this.Limits;
		}
	}

	/// <summary>
	/// Stores the default sprite scales and child positions as baselines for _SetImage and _Slide.
	/// offset is cupMoveRadius rotated by firstAngle around the y axis.
	/// </summary>
	void Awake()
	{
		defaultScales = sprites.Select((sprite) => sprite.scale).ToArray();
		coffeecup = transform.parent.parent.GetComponent<CoffeeCup>();
		offset = Quaternion.AngleAxis (firstAngle, Vector3.up) * new Vector3 (coffeecup.cupMoveRadius, 0, 0);

		var listTrans = new List<Transform> ();
		listTrans.Add (this.transform.FindChild("back"));
		listTrans.Add (this.transform.FindChild("back2"));
		listTrans.Add (this.transform.FindChild("front"));
		listTrans.Add (this.transform.FindChild("front2"));
		listTrans.Add (this.transform.FindChild("star"));
		listTrans.Add (this.transform.FindChild("stand"));
		slideObjects = listTrans.ToArray ();
		slideObjectPositions = slideObjects.Select((trans) => trans.localPosition).ToArray();

	}

	/// <summary>
	/// Always scales from the stored positions, so repeated calls don't compound; true flattens z
	/// to 0.2 of its original value.
	/// </summary>
	void _Slide(bool enable)
	{
		Vector3 scale = (enable) ? new Vector3(1.0f, 1.0f, 0.2f) : Vector3.one;
		for (int i = 0; i < slideObjects.Length; ++i) {
			slideObjects[i].localPosition = Vector3.Scale(slideObjectPositions[i], scale);
		}
	}

	public void StartWork()
	{
		this._Slide (false);
		// A cup with no seated riders gets a fixed velocity of 30.
		if (this.sitBits == 0) {
			velocity = 30.0f;
		}
	}

	public void StopWork()
	{
		if (counter.Count == 0) {
			this._Slide (true);
		}
	}

	public void Enter(CoffeeCup.RoutineParam param)
	{
		// Duplicates are ignored, and only the first rider restores the parts.
		if (!counter.Add (param) || counter.Count > 1) return;
		this._Slide (false);
	}

	public void Leave(CoffeeCup.RoutineParam param)
	{
		if (!counter.Remove (param)) return;
		if (counter.Count == 0) {
			this._Slide (true);
		}
	}
	void Start () {
		this._SetImage (0);
		_Slide (true);
	}

	/// <summary>
	/// Returns the definition whose angle is nearest, assuming defs is sorted ascending. Angles
	/// outside the range clamp to the first or last entry. With defs at 0 and 90, an angle of 50
	/// gives 90 &gt; 50 is false on the midpoint test, so index 1 is chosen; 40 gives index 0, and
	/// a tie at 45 keeps the lower entry.
	/// </summary>
	private CoffeeCup.ImageDef _GetImageDef(float angle)
	{
		int index = 0;
		var defs = coffeecup.defs;
		if (defs[0].angle > angle) {
			;
		} else if (defs[defs.Length - 1].angle < angle) {
			index = defs.Length - 1;
		} else {
			for (int i = 1; i < defs.Length; ++i) {
				float backMin = defs [i - 1].angle;
				float backMax = defs [i].angle ;
				if (angle < backMin || backMax < angle) continue;
				if (backMin + backMax < angle + angle) {
					index = i;
					break;
				} else {
					index = i - 1;
					break;
				}
				
			}
		}
		return defs [index];
	}

	public Vector3 GetCupCenter()
	{
		return this.transform.localPosition + coffeecup.cupCenterOffset + coffeecup.transform.localPosition;
	}

	public CharaInfo GetCharaInfo(CoffeeCup.RoutineParam param)
	{
		var charaInfo = new CharaInfo ();
		// The rider's angle is the cup's spin plus its seat offset, wrapped to 0 to 360.
		var angle = (cupAngle  + param.sitAngleOffset) % 360.0f;
		var def = this._GetImageDef(angle);
		var rotate = coffeecup.eyeRotate * Quaternion.AngleAxis (angle, Vector3.up);
		var position = Vector3.Scale(rotate * coffeecup.charaSitOffset, coffeecup.charaPositionScale) + this.transform.localPosition + coffeecup.charaPositonOffset + coffeecup.transform.localPosition + def.charaOffset;
		charaInfo.anime = def.charaAnime;
		charaInfo.position = position;
		return charaInfo;
	}

	public Vector3 GetSitPoint(CoffeeCup.RoutineParam param)
	{
		var sitOffset = rotate * offset;
		var charaRotate = coffeecup.eyeRotate * Quaternion.AngleAxis ((cupAngle + param.sitAngleOffset) % 360.0f, Vector3.up);
		var charaOffset = charaRotate * coffeecup.charaSitOffset;
		var position =  Vector3.Scale(charaOffset + sitOffset, coffeecup.cupPositionScale) + coffeecup.rotateCenter;
		return position;
	}

	public void UpdateTransform(float angle)
	{
		this.rotate = coffeecup.eyeRotate * Quaternion.AngleAxis (angle, Vector3.up);
		this.transform.localPosition = Vector3.Scale(this.rotate * offset, coffeecup.cupPositionScale) + coffeecup.rotateCenter +  coffeecup.cupOffset;
		this._SetImage(cupAngle);
	}

	private float cupAngle  = 0.0f;
	void Update()
	{
		// Adding 360 before the modulo keeps the angle non-negative under negative velocity, for
		// example -5 becomes 355, provided one frame moves less than 360.
		cupAngle += Time.deltaTime * velocity * coffeecup.VelocityPersent;
		cupAngle = (cupAngle + 360.0f) % 360.0f;
	}

	private CoffeeCup.ImageDef beforeDef;
	private void _SetImage(float angle)
	{
		var def = this._GetImageDef (angle);
		// The same definition is skipped to avoid reloading sprites. beforeDef is cleared when any
		// image name is empty, so the next call reapplies the definition.
		if ((object)beforeDef == (object)def) return;
		beforeDef = def;

		Vector2 reverce = (def.turned) ? new Vector2(-1.0f, 1.0f) : new Vector2(1.0f, 1.0f);
		for (int i = 0; i < sprites.Length; ++i) {
			var reference = sprites[i];
			if (string.IsNullOrEmpty(def.imageName[i])) {
				reference.GetComponent<Renderer>().enabled = false;
				beforeDef = null;
			} else {
				reference.GetComponent<Renderer>().enabled = true;
				reference.scale = Vector2.Scale(reverce, defaultScales[i]);
				reference.transform.localPosition = def.position[i];
				reference.CancelLoad();
				SpriteUtility.SetSpriteFromName(reference, def.imageName[i], ItemMaterialType.Default);
				reference.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.NORMAL);
				DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(reference);
			}
		}
	}

	public class CharaInfo
	{
		public Vector3 position;
		public CharaAnime anime;
	}
}
