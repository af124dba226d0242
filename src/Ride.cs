/*
 * Drives one seat unit of a rotating ride owned by a DrarivanRide. UpdateTransform places it on a
 * circle of rideMoveRadius that starts at firstAngle. It also bobs the anchor along updownCurve
 * and switches the strut, body and pole sprites to the ImageDef with the nearest angle. Seats are
 * bits in sitBits: ResetSitParam rolls the seat count and speed, Assign gives a routine a random
 * free seat, and Release frees it. Enter and Leave track riders in a set and move the layer
 * objects between their full and compressed depth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DynamicAtlas;
using UnityEngine;

public class Ride : MonoBehaviour
{
	public class CharaInfo
	{
		public Vector3 position;

		public CharaAnime anime;

		public bool turn;

		public bool front;
	}

	public float firstAngle;

	[SerializeField]
	private float height = 0.3f;

	[SerializeField]
	private float interval = 3f;

	public exSprite[] sprites;

	public exSprite[] poleSprites;

	private Vector3 offset;

	private Transform[] slideObjects;

	private Vector3[] slideObjectPositions;

	private Transform strutTransform;

	[SerializeField]
	private AnimationCurve updownCurve;

	private Transform anchor;

	private float time;

	/// <summary>
	/// Routines currently on board; the set's count decides when Enter, Leave and StopWork call
	/// _Slide.
	/// </summary>
	private HashSet<DrarivanRide.RoutineParam> counter = new HashSet<DrarivanRide.RoutineParam>();

	private Quaternion rotate = Quaternion.identity;

	/// <summary>
	/// Shared static scratch list of free seat indexes, cleared at the start of each Assign.
	/// </summary>
	private static List<int> tmp = new List<int>();

	private int sitBits;

	private int allSitBits;

	private Vector2[] defaultScales;

	private Vector2[] defaultPoleScales;

	[SerializeField]
	private DrarivanRide nyankoride;

	[SerializeField]
	private List<Transform> layerObjects;

	[SerializeField]
	private Transform strutObject;

	/// <summary>
	/// The ImageDef last applied to sprites; a reference match lets _SetImage skip reloading.
	/// </summary>
	private DrarivanRide.ImageDef beforeDef;

	private DrarivanRide.ImageDef poleBeforeDef;

	[SerializeField]
	public float velocity = 60f;

	/// <summary>
	/// Current angle in degrees, set by UpdateTransform to firstAngle plus the given angle, modulo
	/// 360.
	/// </summary>
	private float rideAngle;

	public int Limits
	{
		get;
		private set;
	}

	public bool Full
	{
		get
		{
			return sitBits == allSitBits;
		}
	}

	public bool Empty
	{
		get
		{
			return sitBits == 0;
		}
	}

	public bool HandshakeEnable
	{
		get;
		private set;
	}

	public bool Assign(DrarivanRide.RoutineParam param)
	{
		if (Full)
		{
			return false;
		}
		param.ride = this;
		tmp.Clear();
		// Collects the clear bits below Limits, e.g. with Limits 3 and sitBits 0b101 only seat 1
		// is collected.
		for (int i = 0; i < Limits; i++)
		{
			if ((sitBits & (1 << i)) == 0)
			{
				tmp.Add(i);
			}
		}
		int seatIndex = ArrayUtility_.RandomElement(tmp);
		// The & 31 keeps the shift count within an int's 32 bits; Release masks the same way.
		sitBits |= 1 << (seatIndex & 31);
		param.sitIndex = seatIndex;
		param.sitAngleOffset = 0f;
		return true;
	}

	public void Release(DrarivanRide.RoutineParam param)
	{
		sitBits &= ~(1 << (param.sitIndex & 31));
	}

	public void ResetSitParam()
	{
		// Integer Random.Range excludes its max, so Limits is 1 and allSitBits is 0b1.
		Limits = UnityEngine.Random.Range(1, 2);
		sitBits = 0;
		allSitBits = (1 << Limits) - 1;
		// Speed is a random rideVelocity entry with a random sign. Handshakes are enabled only
		// when its magnitude is 30 or less and the percent roll passes.
		velocity = ArrayUtility_.RandomElement(nyankoride.rideVelocity) * Util.SelectRandom(1, -1);
		HandshakeEnable = Mathf.Abs(velocity) <= 30f && Util.Percent(nyankoride.handShakePersent1);
	}

	private void Awake()
	{
		anchor = base.transform.FindChild("anchor");
		defaultScales = sprites.Select((exSprite sprite) => sprite.scale).ToArray();
		defaultPoleScales = poleSprites.Select((exSprite sprite) => sprite.scale).ToArray();
		// Radius vector along x, turned by firstAngle about the y axis; UpdateTransform and
		// GetSitPoint rotate it further.
		offset = Quaternion.AngleAxis(firstAngle, Vector3.up) * new Vector3(nyankoride.rideMoveRadius, 0f, 0f);
		// Random starting phase within one full up-down cycle of interval + interval, so each unit
		// has its own phase.
		time = UnityEngine.Random.Range(0f, interval + interval);
		slideObjects = layerObjects.ToArray();
		slideObjectPositions = slideObjects.Select((Transform trans) => trans.localPosition).ToArray();
		strutTransform = strutObject;
	}

	private void _Slide(bool enable)
	{
		// Enabled scales each layer's cached z by 0.2, e.g. z 1.0 becomes 0.2; disabled restores
		// the cached positions.
		Vector3 scale = (!enable) ? Vector3.one : new Vector3(1f, 1f, 0.2f);
		for (int i = 0; i < slideObjects.Length; i++)
		{
			slideObjects[i].localPosition = Vector3.Scale(slideObjectPositions[i], scale);
		}
	}

	public void StartWork()
	{
		_Slide(false);
		// With no seats taken, the speed is reset to 30.
		if (sitBits == 0)
		{
			velocity = 30f;
		}
	}

	public void StopWork()
	{
		if (counter.Count == 0)
		{
			_Slide(true);
		}
	}

	public void Enter(DrarivanRide.RoutineParam param)
	{
		// Add fails for a routine already in the set, so only a newly added first rider restores
		// the layers.
		if (counter.Add(param) && counter.Count <= 1)
		{
			_Slide(false);
		}
	}

	public void Leave(DrarivanRide.RoutineParam param)
	{
		// Layers compress again only when the last rider in the set leaves.
		if (counter.Remove(param) && counter.Count == 0)
		{
			_Slide(true);
		}
	}

	private void Start()
	{
		// Applies the sprites, strut, pole and anchor for angle 0 before any update; force
		// bypasses the check on stopped speed.
		_SetImage(0f);
		_SetStrut(0f);
		_SetPole(0f);
		_UpdateUpDownMotion(true);
		_Slide(true);
		rideAngle = firstAngle;
	}

	private DrarivanRide.ImageDef _GetImageDef(float angle)
	{
		int defIndex = 0;
		DrarivanRide.ImageDef[] defs = nyankoride.defs;
		// Relies on defs being sorted by ascending angle; angles outside the range clamp to the
		// first or last def.
		if (angle < defs[0].angle)
		{
			return defs[defIndex];
		}
		if (defs[defs.Length - 1].angle < angle)
		{
			defIndex = defs.Length - 1;
			return defs[defIndex];
		}
		for (int i = 1; i < defs.Length; i++)
		{
			float prevAngle = defs[i - 1].angle;
			float nextAngle = defs[i].angle;
			if (angle < prevAngle || nextAngle < angle)
			{
				continue;
			}
			// Compares the angle with the midpoint of the two defs: with defs at 0 and 90, angle
			// 50 gives 90 < 100 and picks def 1, while angle 40 gives 90 < 80, false, and picks
			// def 0.
			if (prevAngle + nextAngle < angle + angle)
			{
				defIndex = i;
			}
			else
			{
				defIndex = i - 1;
			}
			break;
		}
		return defs[defIndex];
	}

	public Vector3 GetrideCenter()
	{
		return base.transform.localPosition + nyankoride.rideCenterOffset + nyankoride.transform.localPosition;
	}

	public CharaInfo GetCharaInfo(DrarivanRide.RoutineParam param)
	{
		CharaInfo charaInfo = new CharaInfo();
		float angle = rideAngle;
		DrarivanRide.ImageDef imageDef = _GetImageDef(angle);
		Quaternion quaternion = nyankoride.eyeRotate * Quaternion.AngleAxis(angle, Vector3.up);
		// Sums the rotated, scaled sit offset, this unit's and the parent's positions, the offset
		// of the def and the current bob height of the anchor.
		Vector3 position = Vector3.Scale(quaternion * nyankoride.charaSitOffset, nyankoride.charaPositionScale) + base.transform.localPosition + nyankoride.charaPositonOffset + nyankoride.transform.localPosition + imageDef.charaOffset + anchor.localPosition;
		charaInfo.anime = imageDef.charaAnime;
		charaInfo.position = position;
		charaInfo.turn = imageDef.left;
		charaInfo.front = imageDef.front;
		return charaInfo;
	}

	public Vector3 GetSitPoint(DrarivanRide.RoutineParam param)
	{
		Vector3 rotatedOffset = rotate * offset;
		// Uses rotate from the last UpdateTransform; Assign sets sitAngleOffset to 0.
		Quaternion quaternion = nyankoride.eyeRotate * Quaternion.AngleAxis((rideAngle + param.sitAngleOffset) % 360f, Vector3.up);
		Vector3 sitOffset = quaternion * nyankoride.charaSitOffset;
		return Vector3.Scale(sitOffset + rotatedOffset, nyankoride.ridePositionScale) + nyankoride.rotateCenter;
	}

	public void UpdateTransform(float angle)
	{
		rotate = nyankoride.eyeRotate * Quaternion.AngleAxis(angle, Vector3.up);
		// Turns the radius vector by the eye rotation and the given angle, scales it, and moves it
		// to the rotation center plus rideOffset.
		base.transform.localPosition = Vector3.Scale(rotate * offset, nyankoride.ridePositionScale) + nyankoride.rotateCenter + nyankoride.rideOffset;
		_UpdateUpDownMotion();
		rideAngle = (angle + firstAngle) % 360f;
		_SetStrut(rideAngle);
		_SetImage(rideAngle);
		_SetPole(rideAngle);
	}

	private void _UpdateUpDownMotion(bool force = false)
	{
		// Skips the bob when the speed percent is zero or below, unless forced.
		if (force || !(nyankoride.VelocityPersent <= 0f))
		{
			// With interval 3 and time 4, PingPong gives 2, so z is 0.667 of the curve's last key
			// time; the curve value times height becomes the anchor's y.
			time = (time + Time.deltaTime * nyankoride.VelocityPersent) % (interval + interval);
			float value = Mathf.PingPong(time, interval) / interval;
			float time2 = updownCurve[updownCurve.length - 1].time;
			float z = Mathf.Clamp01(value) * time2;
			anchor.localPosition = new Vector3(0f, updownCurve.Evaluate(z) * height, 0f);
		}
	}

	private void _SetStrut(float angle)
	{
		DrarivanRide.ImageDef imageDef = _GetImageDef(angle);
		strutTransform.GetComponent<exSprite>().scale = imageDef.strutScale;
		strutTransform.localPosition = imageDef.strutPosition;
		// Rotation is piecewise linear by quarter: angle 0 gives -75, just under 90 about -170, 90
		// gives 180, 180 gives 75, 270 gives 0, and approaching 360 returns to -75.
		if (0f <= angle && angle < 90f)
		{
			strutTransform.localEulerAngles = new Vector3(0f, 0f, -75f - angle / 90f * 95f);
		}
		else if (90f <= angle && angle < 180f)
		{
			strutTransform.localEulerAngles = new Vector3(0f, 0f, 180f - (angle - 90f) / 90f * 105f);
		}
		else if (180f <= angle && angle < 270f)
		{
			strutTransform.localEulerAngles = new Vector3(0f, 0f, 75f - (angle - 180f) / 90f * 75f);
		}
		else
		{
			strutTransform.localEulerAngles = new Vector3(0f, 0f, -((angle - 270f) / 90f * 75f));
		}
	}

	private void _SetPole(float angle)
	{
		if (poleSprites == null)
		{
			return;
		}
		DrarivanRide.ImageDef imageDef = _GetImageDef(angle);
		// Reloads only when the def changes. An empty name hides that sprite and clears
		// poleBeforeDef, so the next call applies the def again.
		if (!object.ReferenceEquals(poleBeforeDef, imageDef))
		{
			poleBeforeDef = imageDef;
			// When poleTuned is set, the sprites are mirrored on x by scaling with -1.
			Vector2 flipScale = (!imageDef.poleTuned) ? new Vector2(1f, 1f) : new Vector2(-1f, 1f);
			for (int i = 0; i < poleSprites.Length; i++)
			{
				exSprite exSprite = poleSprites[i];
				if (string.IsNullOrEmpty(imageDef.poleImageName[i]))
				{
					exSprite.GetComponent<Renderer>().enabled = false;
					poleBeforeDef = null;
					continue;
				}
				exSprite.GetComponent<Renderer>().enabled = true;
				exSprite.scale = Vector2.Scale(flipScale, defaultPoleScales[i]);
				exSprite.transform.localPosition = imageDef.polePosition[i];
				// Any pending load is cancelled before the new sprite name is set and loaded.
				exSprite.CancelLoad();
				SpriteUtility.SetSpriteFromName(exSprite, imageDef.poleImageName[i]);
				exSprite.LoadDynamicSprite(ResourceLoader.PRIORITY.LEVEL_3);
				DynamicSpriteManager.NotifyBlitComplete(exSprite);
			}
		}
	}

	private void _SetImage(float angle)
	{
		DrarivanRide.ImageDef imageDef = _GetImageDef(angle);
		// Reloading is skipped while the same def object stays selected. An empty image name hides
		// that slot and clears beforeDef, so the next call reloads.
		if (!object.ReferenceEquals(beforeDef, imageDef))
		{
			beforeDef = imageDef;
			// When turned is set, the body sprites are mirrored on x by multiplying the default
			// scale by -1.
			Vector2 flipScale = (!imageDef.turned) ? new Vector2(1f, 1f) : new Vector2(-1f, 1f);
			for (int i = 0; i < sprites.Length; i++)
			{
				exSprite exSprite = sprites[i];
				if (string.IsNullOrEmpty(imageDef.imageName[i]))
				{
					exSprite.GetComponent<Renderer>().enabled = false;
					beforeDef = null;
					continue;
				}
				exSprite.GetComponent<Renderer>().enabled = true;
				exSprite.scale = Vector2.Scale(flipScale, defaultScales[i]);
				exSprite.transform.localPosition = imageDef.position[i];
				exSprite.CancelLoad();
				SpriteUtility.SetSpriteFromName(exSprite, imageDef.imageName[i]);
				exSprite.LoadDynamicSprite(ResourceLoader.PRIORITY.LEVEL_3);
				DynamicSpriteManager.NotifyBlitComplete(exSprite);
			}
		}
	}
}
