/*
 * Keeps a love-objet sprite and its mask sprite in step with the object's turned state, and sends
 * characters along sitting routes tracked in the used bitmask. Each frame, Update rescales both
 * sprites, picks the turned or default sprite names, moves the mask and asks the dynamic atlas to
 * load the sprites. With simultaneousUse false, any set bit makes every entry count as busy; with
 * it true, there is one bit per entry. Update uses both sprites found in Awake without checking
 * them.
 */
using UnityEngine;

public class LoveObjet : DecopartsManager
{

	[SerializeField]
	bool simultaneousUse;
	   
	[SerializeField]
	Vector3[] entryPoints;
	[SerializeField]
	Vector3[] jumpPoints;
	[SerializeField]
	Vector3[] sitPoints;
	[SerializeField]
	Vector3[] offsetPoints;
	[SerializeField]
	Vector3 maskOffset;
	[SerializeField]
	Vector3 defaultMaskOffset;
	/// <summary>
	/// Bit i set means entry i is in use.
	/// </summary>
	int used;

	public bool m_IsCynolor;
	[SerializeField]
	GameObject mask;
	/// <summary>
	/// Built-in sprite names, copied into the public fields every frame unless m_IsCynolor is set.
	/// </summary>
	const string defaultTexture = "Item1533";
	const string turnedTexture = "LOVEOBJET_L";
	const string defaultMaskTexture = "LOVEOBJET_R_mask";
	const string turnedMaskTexture = "LOVEOBJET_L_mask";
	exAtlas atlas;
	exSprite loveObjetSprite;
	exSprite maskObjectSprite;

	public string m_defaultTexture = string.Empty;
	public string m_turnedTexture = string.Empty;
	public string m_defaultMaskTexture = string.Empty;
	public string m_turnedMaskTexture = string.Empty;

	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_LoveObjet;
	[SerializeField]
	float sitTime = 0.8f;
	[SerializeField]
	float sitStartTimiing = 0.7f;
	[SerializeField]
	float sideSitTime = 0.8f;
	[SerializeField]
	float sideSitStartTiming = 0.7f;
	[SerializeField]
	float minSitTime = 5.0f;
	[SerializeField]
	float maxSitTime = 10.0f;
	[SerializeField]
	float minSleepTime = 10.0f;
	[SerializeField]
	float maxSleepTime = 15.0f;

	// LoveObjet Scale
	[SerializeField]
	Vector2 textureScale = new Vector3(0.032f, 0.032f);

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 jumpPoint;
		public Vector3 sitPoint;
		public Vector3 offsetPoint;
		public Vector3 maskOffset;
		public float sitTime;
		public float sitStartTiming;
		public int useMask;
		public float minActionTime;
		public float maxActionTime;
	}

	public override Vector3[] GetEntryPoints()
	{
		// Returned as stored, without RevisionTurn.
		return entryPoints;
	}

	public override bool IsBusy()
	{
		return used != 0 ? true : false;
	}

	public override bool IsAllBusy()
	{
		// Example with three entries and simultaneous use: every entry counts as busy only when
		// used == 7.
		return
			simultaneousUse == false && used != 0 ||
			simultaneousUse == true && used == (1 << entryPoints.Length) - 1
			? true : false;
	}

	public override bool IsPlayingAnimation()
	{
		return simultaneousUse == false ? IsBusy() : IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if(simultaneousUse)
		{
			return (used & (1 << entryPointIndex)) == 0 ? false : true;
		}
		else
		{
			return used == 0 ? false : true;
		}
	}

	// Use this for initialization
	protected override void Awake()
	{
		base.Awake();

		loveObjetSprite = transform.GetComponent<exSprite>();
		// mask must be assigned and carry an exSprite, and loveObjetSprite must have an atlas, or
		// the later lines fail.
		maskObjectSprite = mask.transform.GetComponent<exSprite>();
		atlas = loveObjetSprite.atlas;
		used = 0;
	}

	protected override void Update()
	{
		base.Update();

		// Scale is set again every frame from textureScale.
		loveObjetSprite.scale = textureScale;
		maskObjectSprite.scale = textureScale;

		// When m_IsCynolor is true, the public texture names set from outside are used as given.
		if(m_IsCynolor == false)
		{
			m_defaultTexture = defaultTexture;
			m_turnedTexture = turnedTexture;
			m_defaultMaskTexture = defaultMaskTexture;
			m_turnedMaskTexture = turnedMaskTexture;
		}

		// Both sprites and the mask offset switch together, so the mask matches the direction of
		// the sprite on screen.
		if(objManager.HasTurned)
		{
			loveObjetSprite.SetSprite(atlas, atlas.GetIndexByName(m_turnedTexture), true);
			maskObjectSprite.SetSprite(atlas, atlas.GetIndexByName (m_turnedMaskTexture), true);
			mask.transform.localPosition = maskOffset;
		}
		else
		{
			loveObjetSprite.SetSprite(atlas, atlas.GetIndexByName(m_defaultTexture), true);
			maskObjectSprite.SetSprite(atlas, atlas.GetIndexByName (m_defaultMaskTexture), true);
			mask.transform.localPosition = defaultMaskOffset;
		}

		// Loading is requested every frame. Completion is reported to the sprite manager on each
		// frame where IsLoadComplete returns true.
		loveObjetSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.SAME_CHARA_BODY);
		maskObjectSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.SAME_CHARA_BODY);
		if(loveObjetSprite.IsLoadComplete())
		{
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(loveObjetSprite);
		}
		if(maskObjectSprite.IsLoadComplete())
		{
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(maskObjectSprite);
		}
	}

	public void Finish(int useMask)
	{
		used &= ~useMask;
	}


	protected override Param IsUsable(Character chara)
	{
		// The character's offset and the stored entry points are compared without RevisionTurn or
		// TransformPoint, and the points are passed on unchanged.
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

		for (int i=0; i<entryPoints.Length; ++i)
		{
			Vector3 entryPoint = entryPoints[i];

			int useMask = 1 << i;
			if ((used & useMask) != 0)
			{
				continue;
			}

			if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			var routineParam = new RoutineParam();
			routineParam.entryPoint = entryPoint;
			routineParam.sitStartTiming = sitStartTimiing;
			routineParam.jumpPoint = jumpPoints[i];
			routineParam.sitTime = sitTime;
			routineParam.sitPoint = sitPoints[i];
			routineParam.offsetPoint = offsetPoints[i];
			routineParam.maskOffset = maskOffset;
			routineParam.useMask = useMask;
			routineParam.minActionTime = minSitTime;
			routineParam.maxActionTime = maxSitTime;

			
			// The entry is claimed before returning, so a later caller skips it. The first free
			// entry in range wins.
			used |= routineParam.useMask;


			return CreateParam(changeState, routineParam);
		}

		return null;
	}
}
