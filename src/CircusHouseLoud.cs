/*
 * A placeable house decoration that hands characters a movement routine and drives its door,
 * window, light, confetti and ferris-wheel visuals. A character claims a free entry point through
 * IsUsable. That call sets the slot's bit in m_UseMask and returns a cloned RoutineParam whose
 * local waypoints have been offset per slot and passed through TransformPoint. Finish clears the
 * bit again. Door and lock requests are counted, and lights turn off only when m_EnteringCount is
 * zero, so overlapping visitors don't close or darken the house early. Each live instance
 * registers in a static list so GetRandomDecoHouse can choose among them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CircusHouseLoud : DecopartsManager {
    [System.Serializable]
    public class Route : System.ICloneable {
        public Vector3 p;			// 座標
		public bool isFront;
		public bool isRight;
		public float slideSpeed;
		public bool end;
		public bool reversePoint;
		public bool reverseSuccess;
		public float charaRotate;
		public bool reverseLR;
		public float runningSpeed = 1f;	// 移動スピード

		public System.Object Clone() {
			return this.MemberwiseClone();
		}
	}

	[System.Serializable]
	public class EnteringAndSlide : System.ICloneable {
		public List<Vector3> toDoorPoints;
		public List<Vector3> thresholdPoints;
		public List<Vector3> actionPoints;
		public List<Route> slidingPoints;
		public Vector3 exitPoint;

		public System.Object Clone() {
			EnteringAndSlide cloned = (EnteringAndSlide)this.MemberwiseClone();
			cloned.toDoorPoints = new List<Vector3>(this.toDoorPoints);
			cloned.thresholdPoints = new List<Vector3>(this.thresholdPoints);
			cloned.actionPoints = new List<Vector3>(this.actionPoints);
			// Each Route is cloned individually because Route is a class, and copying only the
			// list would share the same objects with the template.
			cloned.slidingPoints = new List<Route>(RoutesClone(slidingPoints.ToArray()));
			cloned.exitPoint = PosClone(this.exitPoint);
			return cloned;
		}
		private static Route[] RoutesClone(Route[] routes) {
			var r = new Route[routes.Length];
			for (int i = 0; i < r.Length; ++i) {
				r[i] = (Route)routes[i].Clone();
			}
			return r;
		}
		private static Vector3 PosClone(Vector3 pos) {
			Vector3 p = new Vector3(pos.x, pos.y, pos.z);
			return p;
		}
	}

	[System.Serializable]
	public class Entering : System.ICloneable {
		public List<Vector3> toDoorPoints;
		public List<Vector3> thresholdPoints;
		public List<Vector3> actionPoints;
		public Vector3 stayPoint;
		public int minStaySec = 3;
		public int maxStaySec = 5;

		public System.Object Clone() {
			Entering cloned = (Entering)this.MemberwiseClone();
			cloned.toDoorPoints = new List<Vector3>(this.toDoorPoints);
			cloned.thresholdPoints = new List<Vector3>(this.thresholdPoints);
			cloned.actionPoints = new List<Vector3>(this.actionPoints);
			cloned.stayPoint = PosClone(this.stayPoint);
			return cloned;
		}
		private static Vector3 PosClone(Vector3 pos) {
			Vector3 p = new Vector3(pos.x, pos.y, pos.z);
			return p;
		}
	}

    [System.Serializable]
    public class RoutineParam : System.ICloneable {
		public int index;
		public int useMask;
		public Vector3 entryPoint;
		public ActionType actionType;
		public EnteringAndSlide enteringAndSlideParams;
		public List<Entering> enteringParams;

		public System.Object Clone() {
			RoutineParam cloned = (RoutineParam)this.MemberwiseClone();
			cloned.entryPoint = PosClone(this.entryPoint);
			cloned.enteringAndSlideParams = SlideClone(this.enteringAndSlideParams);
			// Every Entering is cloned, so editing enteringParams[0] or [1] on the copy leaves
			// this.param unchanged.
			cloned.enteringParams = new List<Entering>(EnteringClone(enteringParams.ToArray()));
			return cloned;
		}
		private static EnteringAndSlide SlideClone(EnteringAndSlide slide) {
			EnteringAndSlide p = (EnteringAndSlide)slide.Clone();
			return p;
		}
		private static Entering[] EnteringClone(Entering[] enter) {
			var r = new Entering[enter.Length];
			for (int i = 0; i < r.Length; ++i) {
				r[i] = (Entering)enter[i].Clone();
			}
			return r;
		}
		private static Vector3 PosClone(Vector3 pos) {
			Vector3 p = new Vector3(pos.x, pos.y, pos.z);
			return p;
		}
	}

	public enum ActionType
	{
		SLIDE = 0,
		ENTERING = 1,
		ENTERING2 = 2,
	}

    [SerializeField]
    public Vector3 sitdownOffset;
	[SerializeField]
	private List<Vector3> m_EntryPoints;
	[SerializeField]
	public RoutineParam param;

    [SerializeField]
    private List<GameObject> m_CloseDoorObjects;
    [SerializeField]
    private List<GameObject> m_OpenDoorObjects;
    [SerializeField]
    private List<GameObject> m_LightOnObjects;
    [SerializeField]
    private List<GameObject> m_LightOffObjects;
    [SerializeField]
    private List<ParticleEmitter> m_ConfettiParticles;
    [SerializeField]
    private List<Vector3> m_ConfettiParticlePosition;
    [SerializeField]
    private List<GameObject> m_CloseWindowObjects;
    [SerializeField]
    private List<GameObject> m_OpenWindowObjects;
    [SerializeField]
    private List<string> m_GondolaAnimationNames;
    [SerializeField]
    private List<string> m_WheelAnimationNames;
    [SerializeField]
    private List<exSpriteAnimation> wheelAnimations;
    [SerializeField]
    private Animation gondolaAnimation;
	[SerializeField]
	private List<GameObject> m_PhenomObjects;

	[SerializeField]
	static int MAX_ENTERING_AND_SLIDE_COUNT = 1;
	[SerializeField]
	static int MAX_ENTERING_COUNT = 2;

	/// <summary>
	/// Static initializers run in textual order, so this is 1 + 2 = 3: one slide slot plus two
	/// entering slots.
	/// </summary>
	static int MAX_ACTION_COUNT = MAX_ENTERING_AND_SLIDE_COUNT + MAX_ENTERING_COUNT;

	[SerializeField]
	float[] offsetOfEachChara = new float[MAX_ACTION_COUNT];
    private int m_OpenDoorRequestCount = 0;
    private int m_EnteringCount = 0;
    /// <summary>
    /// Bit i is set while entry point i is claimed by a character.
    /// </summary>
    private int m_UseMask;

    private int m_LockRequestCount = 0;

    [SerializeField]
    private float m_ExitRoomInterval = 1.0f;
    private float m_LastExitTime = 0;

	private static List<CircusHouseLoud> decoHouses = new List<CircusHouseLoud>();

	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(m_EntryPoints.ToArray());
	}
	public override bool IsBusy() {
		return m_UseMask != 0;
	}
	public override bool IsAllBusy() {
		// Builds a mask with one bit per entry point; with three entry points, (1 << 3) - 1 = 7,
		// binary 111.
		var maskAll = (1 << (m_EntryPoints.Count)) - 1;
		return (m_UseMask & maskAll) == maskAll;
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return ((m_UseMask & (1 << entryPointIndex)) != 0);
	}

	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}

	/// <summary>
	/// Releases the slots in useMask. The last departing character (count reaching zero) turns the
	/// lights off and stops the wheel and gondola; SetLight(false) acts here because the count is
	/// already zero.
	/// </summary>
	public void Finish(int useMask) {
		m_UseMask &= ~(useMask);
		m_EnteringCount -= 1;
		
		if (m_EnteringCount == 0) {
			SetLight(false);
			StopFerrisAnimations();
		}
	}

	protected override void Awake() {
		base.Awake();
		m_UseMask = 0;
		m_EnteringCount = 0;

		// Registration is undone in OnDestroy, so the static list tracks live instances only.
		decoHouses.Add(this);

		decoAnimation = this.transform.GetComponent<Animation>();
	}

	void OnDestroy() {
		decoHouses.Remove(this);
	}

	/// <summary>
	/// Returns null when nothing qualifies. Otherwise it picks uniformly among registered houses
	/// whose objManager reports fixed and that still have a free entry point. The null check also
	/// filters destroyed Unity objects, which compare equal to null.
	/// </summary>
	public static CircusHouseLoud GetRandomDecoHouse() {
		if (decoHouses.Count == 0) {
			return null;
		}

		var fixedHouses = decoHouses.Where(house => {
				if (house == null || house.objManager == null) {
					return false;
				}
				return house.objManager.IsFixed() && !house.IsAllBusy();
		}).ToArray();
		if (fixedHouses.Length <= 0) {
			return null;
		}
		return fixedHouses[Random.Range(0, fixedHouses.Length)];
	}

	/// <summary>
	/// Claims the first free entry slot whose turned entry point lies within
	/// ENTRY_DISTANCE_LIMIT_SQR of the character. Positions are compared as offsets from the house
	/// in local space. The claimed bit is set before returning, so a second caller gets the next
	/// slot or null.
	/// </summary>
	protected override DecopartsManager.Param IsUsable(Character chara) {
		if (IsAllBusy()) {
			return null;
		}

		var distance = chara.transform.localPosition - this.transform.localPosition;

		for (int i = 0; i < MAX_ACTION_COUNT; ++i) {
			if (IsBusyByEntryPoint(i)) {
				continue;
			}

			var point = RevisionTurn(m_EntryPoints[i]);
			if ((point - (Vector3)distance).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			// Works on a clone so the per-slot offsets and transforms never accumulate on the
			// serialized template.
			var _param = (RoutineParam)this.param.Clone();

			_param.useMask = 1 << i;
			_param.entryPoint = TransformPoint(m_EntryPoints[i]);

			if (i == 0) {
				_param.actionType = ActionType.SLIDE;
				// Offsets are applied in local space before TransformPoint. For example, with
				// offsetOfEachChara[0] = 0.5, a local point (1, 0, 2) becomes (1, 0, 2.5) and is
				// then transformed.
				_param.enteringAndSlideParams.toDoorPoints = AdjustPosList(_param.enteringAndSlideParams.toDoorPoints, i);
				_param.enteringAndSlideParams.thresholdPoints = AdjustPosList(_param.enteringAndSlideParams.thresholdPoints, i);
				_param.enteringAndSlideParams.actionPoints = AdjustPosList(_param.enteringAndSlideParams.actionPoints, i);
				// The array holds the same Route objects as the list, so transforming them here
				// updates slidingPoints in place.
				_NormalizeRoutes(_param.enteringAndSlideParams.slidingPoints.ToArray());
				_param.enteringAndSlideParams.exitPoint = AdjustPos(_param.enteringAndSlideParams.exitPoint, i);
				// AdjustPosList returned a fresh list, so converting its elements in place only
				// affects this clone.
				_NormalizePositions(_param.enteringAndSlideParams.toDoorPoints);
				_NormalizePositions(_param.enteringAndSlideParams.thresholdPoints);
				_NormalizePositions(_param.enteringAndSlideParams.actionPoints);
				_param.enteringAndSlideParams.exitPoint = TransformPoint(_param.enteringAndSlideParams.exitPoint);
			}
			else if (i == 1) {
				_param.actionType = ActionType.ENTERING;
				_param.enteringParams[0].toDoorPoints = AdjustPosList(_param.enteringParams[0].toDoorPoints, i);
				_param.enteringParams[0].thresholdPoints = AdjustPosList(_param.enteringParams[0].thresholdPoints, i);
				_param.enteringParams[0].actionPoints = AdjustPosList(_param.enteringParams[0].actionPoints, i);
				_param.enteringParams[0].stayPoint = AdjustPos(_param.enteringParams[0].stayPoint, i);
				_NormalizePositions(_param.enteringParams[0].toDoorPoints);
				_NormalizePositions(_param.enteringParams[0].thresholdPoints);
				_NormalizePositions(_param.enteringParams[0].actionPoints);
				_param.enteringParams[0].stayPoint = TransformPoint(_param.enteringParams[0].stayPoint);
			}
			else {	// i == 2
				_param.actionType = ActionType.ENTERING2;
				_param.enteringParams[1].toDoorPoints = AdjustPosList(_param.enteringParams[1].toDoorPoints, i);
				_param.enteringParams[1].thresholdPoints = AdjustPosList(_param.enteringParams[1].thresholdPoints, i);
				_param.enteringParams[1].actionPoints = AdjustPosList(_param.enteringParams[1].actionPoints, i);
				_param.enteringParams[1].stayPoint = AdjustPos(_param.enteringParams[1].stayPoint, i);
				_NormalizePositions(_param.enteringParams[1].toDoorPoints);
				_NormalizePositions(_param.enteringParams[1].thresholdPoints);
				_NormalizePositions(_param.enteringParams[1].actionPoints);
				_param.enteringParams[1].stayPoint = TransformPoint(_param.enteringParams[1].stayPoint);
			}
			m_UseMask |= _param.useMask;

			return CreateParam(CharacterState.Decoparts_CircusHouseLoud, _param);
		}
		return null;
	}

	/// <summary>
	/// Rewrites each route's p through TransformPoint; this mutates the Route objects themselves.
	/// </summary>
	private void _NormalizeRoutes(Route[] routes) {
		for (int i = 0; i < routes.Length; ++i) {
			routes[i].p = TransformPoint(routes[i].p);
		}
	}

	private void _NormalizePositions(Vector3 pos) {
		pos = TransformPoint(pos);
	}

	/// <summary>
	/// Replaces each element with its transformed value; the caller's list is changed in place.
	/// </summary>
	private void _NormalizePositions(List<Vector3> poses) {
		for (int i = 0; i < poses.Count; ++i) {
			poses[i] = TransformPoint(poses[i]);
		}
	}

    /// <summary>
    /// Pairs wheelAnimations[i] with m_WheelAnimationNames[i], so the names list must be at least
    /// as long as the animations list.
    /// </summary>
    public void PlayWheelAnimations() {
		for (int i = 0; i < wheelAnimations.Count; ++i) {
            var anim = m_WheelAnimationNames[i];
            wheelAnimations[i].Play(anim);
        }
    }

    /// <summary>
    /// Playback is stopped first so the clip restarts from the beginning. Only the first name is
    /// used, with the "___turn" variant chosen when the house is turned.
    /// </summary>
    public void PlayGondolaAnimation() {
        if (gondolaAnimation != null && m_GondolaAnimationNames.Count > 0) {
            if (gondolaAnimation.isPlaying) {
                gondolaAnimation.Stop();
            }
            if (this.IsTurned()) {
                gondolaAnimation.Play(m_GondolaAnimationNames[0] + "___turn");
            }
            else {
                gondolaAnimation.Play(m_GondolaAnimationNames[0]);
            }
        }
    }

    public void StopFerrisAnimations() {
        if (gondolaAnimation != null && gondolaAnimation.isPlaying) {
            gondolaAnimation.Stop();
        }
        wheelAnimations.ForEach(anim => {
            anim.Stop();
        });
    }

	public override bool IsAnimationEnable() {
		return !IsBusy();
	}

    /// <summary>
    /// Counted lock: each true call must be matched by a false call. Tap and idle animations are
    /// suppressed while the count is above zero.
    /// </summary>
    public void RequestLockAnimation(bool isLock) {
        if (isLock) {
            m_LockRequestCount++;
        }
        else {
            m_LockRequestCount--;
        }
    }

    /// <summary>
    /// Only z is shifted. An index beyond the offset array adds nothing, so the position is
    /// returned unchanged.
    /// </summary>
    private Vector3 AdjustPos(Vector3 pos, int index) {
		float offset = 0;
		if (index < offsetOfEachChara.Length) {
			offset = offsetOfEachChara.ElementAtOrDefault(index);
		}
		pos.z += offset;
		return pos;
	}

	private List<Vector3> AdjustPosList(List<Vector3> posList, int index) {
		var result = new List<Vector3>();
		foreach (var pos in posList) {
			result.Add(AdjustPos(pos, index));
		}
		return result;
	}

    private Vector3[] AdjustPosArray(Vector3[] array, int index) {
        var result = new Vector3[array.Length];
        for (int i = 0; i < array.Length; i++) {
            result[i] = AdjustPos(array[i], index);
        }
        return result;
    }

	// ドアを開ける、ドアマスク的なものを非表示にする
    public void OpenDoor() {
		m_CloseDoorObjects.ForEach((o) => { o.SetActive(false); });
		m_OpenDoorObjects.ForEach((o) => { o.SetActive(true); });

        m_OpenDoorRequestCount++;
    }

    public void CloseDoor() {
        // For example, after two OpenDoor calls and one CloseDoor, the count is 1 and the door
        // stays open.
        m_OpenDoorRequestCount--;
        
        if (m_OpenDoorRequestCount == 0) {
			m_CloseDoorObjects.ForEach((o) => { o.SetActive(true); });
			m_OpenDoorObjects.ForEach((o) => { o.SetActive(false); });
        }
    }

    /// <summary>
    /// Clears all door requests and forces lights and confetti off without regard to
    /// m_EnteringCount.
    /// </summary>
    public void ResetDoor() {
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObjects.ForEach((o) => { o.SetActive(true); });
		m_OpenDoorObjects.ForEach((o) => { o.SetActive(false); });

		SetLightForce(false);
		SetConfettiForce(false);
    }

	public void ResetPhenomObject() {
		m_PhenomObjects.ForEach((o) => { o.SetActive(false); });
		if (decoAnimation.isPlaying) {
			decoAnimation.Stop();
		}
	}

    public void OpenWindow() {
        m_CloseWindowObjects.ForEach((o) => { o.SetActive(false); });
        m_OpenWindowObjects.ForEach((o) => { o.SetActive(true); });
    }

	public void CloseWindow() {
		m_CloseWindowObjects.ForEach((o) => { o.SetActive(true); });
		m_OpenWindowObjects.ForEach((o) => { o.SetActive(false); });
	}

    /// <summary>
    /// Turning on always applies. Turning off is ignored while m_EnteringCount is non-zero, so a
    /// house with visitors stays lit.
    /// </summary>
    public void SetLight(bool isEnable) {
        if (isEnable) {
			m_LightOnObjects.ForEach((o) => { o.SetActive(true); });
			m_LightOffObjects.ForEach((o) => { o.SetActive(false); });
        }
        else if (m_EnteringCount == 0) {
			m_LightOnObjects.ForEach((o) => { o.SetActive(false); });
			m_LightOffObjects.ForEach((o) => { o.SetActive(true); });
        }
    }

	/// <summary>
	/// Sets both object groups directly, skipping the visitor check in SetLight.
	/// </summary>
	private void SetLightForce(bool isEnable) {
		m_LightOnObjects.ForEach((o) => { o.SetActive(isEnable); });
		m_LightOffObjects.ForEach((o) => { o.SetActive(!isEnable); });
	}

    public void SetConfetti(bool isEnable) {
        if (m_ConfettiParticles == null || m_ConfettiParticles.Count == 0) {
            return;
        }

		// For every particle template, spawns one copy per index under this house, placed at
		// RevisionTurn of m_ConfettiParticlePosition[i]. The position list must therefore have at
		// least as many entries as there are particles.
		m_ConfettiParticles.ForEach(confetti => {
			for (var i = 0; i < m_ConfettiParticles.Count; ++i) {
				var confettiObject = Object.Instantiate(confetti.gameObject);
				confettiObject.SetParent(this.transform);
				confettiObject.transform.localPosition = RevisionTurn(m_ConfettiParticlePosition[i]);
				confettiObject.SetActive(true);

				if (isEnable) {
					confetti.emit = true;
				}
				else if (!isEnable && m_EnteringCount == 0) {
					confetti.emit = false;
				}
			}
		});
	}

	private void SetConfettiForce(bool isEnable) {
		m_ConfettiParticles.ForEach(confetti => { confetti.emit = isEnable; });
	}

    /// <summary>
    /// Rate limit: returns true at most once per interval and records that moment. With interval
    /// 1.0 and the last exit at 10.0, a call at 10.5 gives false, and a call at 11.2 gives true and
    /// stores 11.2.
    /// </summary>
    public bool CanExitRoom() {
        if (Time.time - m_LastExitTime > m_ExitRoomInterval) {
            m_LastExitTime = Time.time;
            return true;
        }
        else {
            return false;
        }
    }

    public void PlayTapAnimation() {
        if (!IsAnimating() && !IsLockingAnimation()) {
			// Play with the default mode stops other clips on the same layer, so when both tap
			// clips exist, DecopartsTap2 is the one left playing.
			if (this.GetComponent<Animation>().GetClip("DecopartsTap") != null) {
				this.GetComponent<Animation>().Play("DecopartsTap");
			}
			if (this.GetComponent<Animation>().GetClip("DecopartsTap2") != null) {
				this.GetComponent<Animation>().Play("DecopartsTap2");
			}
        }
    }

    public void PlayAnimation() {
        if (!IsAnimating() && !IsLockingAnimation()) {
            // The integer Random.Range excludes its maximum, so with 4 clips the index is 0, 1 or
            // 2 and the clip played is DecoHouse0 to DecoHouse2.
            var index = Random.Range(0, this.GetComponent<Animation>().GetClipCount() - 1);
            this.GetComponent<Animation>().Play("DecoHouse" + index);
        }
    }

	/// <summary>
	/// Assigned in Awake; IsAnimating and ResetPhenomObject read it, so they depend on Awake having
	/// run.
	/// </summary>
	Animation decoAnimation = null;
    public bool IsAnimating() {
		return decoAnimation.isPlaying;
    }

	private bool IsLockingAnimation() {
        return m_LockRequestCount > 0;
    }
}
