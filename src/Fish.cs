/*
 * Coordinates one fish by switching which mover component is enabled. FishMover2 follows a path
 * after Setup, FishMover5 handles approaching the float, FishMover7 runs the fight from Behave,
 * and JumpToCat hands over to FishJump with the body sprite shown. The shadow's alpha is driven by
 * iTween calling _SetImageAlpha by name for the fade-in, the escape fade and the resume fade.
 * Escape and ResumeEscape stop running tweens first, so their fades do not compete with an earlier
 * one.
 */
using UnityEngine;
using System.Linq;

public class Fish : MonoBehaviour
{
	[SerializeField]
	exSprite					body;

	[SerializeField]
	public FishShadow			shadow;

	[SerializeField]
	FishJump					jump;

	[SerializeField]
	FishShake					shake;

	[SerializeField]
	float						defaultSize = 0;

	[SerializeField]
	GameObject					ripple;

	[System.Serializable]
	public class AnchorDef
	{
		public ItemList				item;
		public Vector2				anchor		= new Vector2(0.5f, 0);
		public float 				rotate		= 270;
	}

	[SerializeField]
	AnchorDef[]					anchorDefines;

	[SerializeField]
	AnchorDef					defaultAnchor	= new AnchorDef() { anchor = new Vector2(0.5f, 0), rotate = 270 };

	[SerializeField]
	float						escapeFadeTime	= 1.0f;

	[SerializeField]
	float						escapeSpeed		= 5.0f;

	public				FishListParam.InnerClass m_FishInfo;
	public Character                     Cat;

	public float                         m_Size;

	FishingPoint				point;
	/// <summary>
	/// Escape sets this and ResumeEscape clears it; resuming is ignored unless an escape is in
	/// progress.
	/// </summary>
	bool						escape;
	bool						escapeAfterDestroy;

	public int					m_MissCount;

	FishMover2					mover2;
	FishMover7					fightMover;
	FishMover5					mover5;
	LookToFront					lookToFront;

	public void Hide()
	{
		body.enabled					= false;
		shadow.enabled					= false;
		ripple.SetActive(false);
	}

	void Awake()
	{
		mover2							= GetComponent<FishMover2>();
		fightMover						= GetComponent<FishMover7>();
		mover5							= GetComponent<FishMover5>();
		lookToFront						= GetComponent<LookToFront>();
	}

	void Start()
	{
		FishHead.Create(this, shadow.HeadTransform.gameObject);
	}

	public void SetCenterToHead()
	{
		shadow.SetCenterToHead();
	}

	public void StopMove()
	{
		mover2.enabled = false;
		fightMover.enabled = false;
		mover5.enabled = false;
		iTween.Stop (gameObject);
	}

	public void Setup(FishingPoint point, FishListParam.InnerClass info, Transform parent, FishPath path)
	{
		this.point					= point;

		m_FishInfo					= info;

		if (parent != null)
		{
			transform.parent				= parent;
		}

		shadow.Setup();

		// Centre and half-range of the species size: MinSize 20 and MaxSize 40 give def 30 and rnd
		// 10.
		m_Size							= GetFishSize((m_FishInfo.MaxSize + m_FishInfo.MinSize) / 2, (m_FishInfo.MaxSize - m_FishInfo.MinSize) / 2);

		var move						= GetComponent<FishMover2>();
		move.Setup(path, m_FishInfo);

		lookToFront.enabled				= false;

		mover5.SetParam(info);

		SetAnime(FishShadow.AnimeType.stay);

		// Starts invisible and fades the shadow in over one second.
		_SetImageAlpha(0);

		iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f,
			"onupdatetarget", gameObject, "onupdate", "_SetImageAlpha",
			"time", 1.0f));

		// Requires a child named NamePlate, which is shown only when the debug menu flag is on.
		var trans						= transform.FindChild("NamePlate");

		var nameplate					= trans.GetComponent<TextMeshHelper>();

		nameplate.SetText(GameString.GetString(m_FishInfo.Name.ToString()));

		if (DebugMenu.IsFishNamePlateEnabled)
		{
			nameplate.gameObject.SetActive(true);
		}
		else
		{
			nameplate.gameObject.SetActive(false);
		}
	}

	public void SetAnime(FishShadow.AnimeType type)
	{
		shadow.SetAnime(type);
	}

	public bool IsEscaping
	{
		get { return escape; }
	}

	public void Escape(Vector3 escapePoint, bool afterDestroy = false)
	{
		// Stops any running move or fade so the escape tweens alone drive position and alpha.
		iTween.Stop(gameObject);

		escape						= true;
		lookToFront.limitRotate		= false;
		lookToFront.enabled			= true;
		escapeAfterDestroy			= afterDestroy;

		Vector3 current				= transform.position;
		// Flees directly away from escapePoint in the XY plane, escapeSpeed units from the current
		// position; z is zeroed so the fish keeps its depth.
		var repellent				= current - escapePoint;
		repellent.z					= 0;
		repellent.Normalize();

		repellent					= repellent * escapeSpeed + current;

		iTween.MoveTo(gameObject, iTween.Hash("position", repellent,
			"time", escapeFadeTime));

		// Fades from the current alpha, so an escape begun mid fade-in continues smoothly.
		iTween.ValueTo(gameObject, iTween.Hash("from", shadow.color.a, "to", 0f,
			"onupdatetarget", gameObject, "onupdate", "_SetImageAlpha",
			"oncomplete" , "_OnCompleteEscape",
			"time", escapeFadeTime));
	}

	void _OnCompleteEscape()
	{
		if (escapeAfterDestroy)
		{
			// Destroy takes effect at the end of the frame, so the deactivation below still runs.
			Destroy(gameObject);
		}

		gameObject.SetActive(false);
	}

	public void ResumeEscape()
	{
		if (!escape)
		{
			return;
		}

		// Reactivated first because a completed escape leaves the object inactive; path following
		// then resumes and alpha fades back to 1.
		gameObject.SetActive(true);

		iTween.Stop(gameObject);

		escape						= false;
		mover2.enabled				= true;
		fightMover.enabled			= false;
		mover5.enabled				= false;
		lookToFront.limitRotate		= true;

		iTween.ValueTo(gameObject, iTween.Hash("from", shadow.color.a, "to", 1f,
			"onupdatetarget", gameObject, "onupdate", "_SetImageAlpha",
			"time", escapeFadeTime));
	}

	void _SetImageAlpha(float a)
	{
		// The color is always white, so only alpha changes the shadow.
		shadow.color				= new Color(1, 1, 1, a);
	}

	void _SetBody()
	{
		SpriteUtility.SetItemSprite(body, m_FishInfo.Name, ItemMaterialType.Default);
		
		var anchor								= defaultAnchor;
		
		// The first matching definition wins.
		foreach (var def in anchorDefines)
		{
			if (def.item == m_FishInfo.Name)
			{
				anchor							= def;
				break;
			}
		}
		
		// The offset is the scaled sprite size times the anchor fraction: width 100, height 40,
		// scale 1 and anchor (0.5, 0) give (50, 0).
		body.offset								= Vector2.Scale(Vector2.Scale(body.scale, new Vector2(body.width, body.height)), anchor.anchor);
		body.anchor								= exPlane.Anchor.MidCenter;
		
		body.transform.localRotation			= Quaternion.Euler(0, 0, anchor.rotate);
		
		// ImageScale is divided by 20 to get the local scale.
		body.transform.localScale				= Vector3.one * (m_FishInfo.ImageScale / 20);

		body.gameObject.SetActive(true);
	}

	public void JumpToCat(Vector3 targetPosition, System.Action onFinishJump)
	{
		shadow.gameObject.SetActive(false);
		ripple.SetActive(false);

		_SetBody();

		mover2.enabled					= false;
		fightMover.enabled				= false;
		mover5.enabled					= false;
		lookToFront.enabled				= true;
		lookToFront.limitRotate			= false;

		jump.Setup(targetPosition, onFinishJump);
	}

	public Transform GetFishImageTransform()
	{
		return body.transform;
	}

	public float GetJumpTime()
	{
		return jump.jumpTime;
	}

	public float GetJumpProgress()
	{
		return jump.JumpProgress;
	}

	public void StartShake()
	{
		shake.enabled					= true;
	}

	public void ApproachFloat(bool enter, Float fishingFloat = null, FishingPoint fishingPoint = null)
	{
		mover5.ApproachFloat(enter, fishingFloat, fishingPoint);
	}

	public void Behave(FishingCircleController circle, FishingRod rod)
	{
		ripple.gameObject.SetActive(true);

		fightMover.Setup(point, circle, m_FishInfo.FightTypes, Cat, rod);

		mover2.enabled					= false;
		fightMover.enabled				= true;
		mover5.enabled					= false;
	}

	public Transform GetHeadTransform()
	{
		return shadow.HeadTransform;
	}

	public Transform GetFishingLinePoint()
	{
		return shadow.FishingLinePoint;
	}

	public ItemList GetItemList()
	{
		var itemName					= m_FishInfo.Name;

		// Finds the first item parameter whose ObjectName equals this fish's name and returns that
		// name.
		var info						= GameController.sInstance.m_ItemList.Param.FirstOrDefault(c => c.ObjectName == itemName);

		return info.ObjectName;
	}

	public void CollideBlock()
	{
		// Blocks affect the fish only while the fight mover is running.
		if (fightMover.enabled)
		{
			fightMover.CollideBlock ();
		}
	}

	public int GetFishSize (float def,float rnd)
	{
		float u1	= Random.value;
		float u2	= Random.value;

		// Box–Muller transform: two uniform values give one standard normal sample n.
		float n		= Mathf.Sqrt(-2 * Mathf.Log(u1)) * Mathf.Sin(2 * Mathf.PI * u2);
	
		// Dividing by 3 puts three standard deviations at the edge of the range: def 30, rnd 10
		// and n 1.5 give 35.
		int v 		= (int)(def + rnd * n / 3 );

		// Samples outside def ± rnd are clamped: n = -4 gives 16.67, truncated to 16, which is
		// below 20, so 20 is returned.
		if (v > def + rnd) {
			return (int)(def + rnd);
		}
		if (v < def - rnd) {
			return (int)(def - rnd);
		}

		return v;
	}
}
