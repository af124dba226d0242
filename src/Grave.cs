/*
 * A single-entry grave decoration that one character at a time may use, and that, when
 * EnableInvisiable is on and the object manager is fixed, cycles its sprites between visible and
 * faded on random timers. Start captures each sprite's default and faded color and scale. Update
 * counts time down, and once it passes zero it blends between them over disappearTime before
 * switching state and drawing a new timer. Tapping hides the sprites fully, and IsUsable refuses
 * while the grave is hidden, shortening the wait instead.
 */
using UnityEngine;

public class Grave : DecopartsManager
{
	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public float waitTime;

		public int useFlag;
	}
	
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_Grave;
	[SerializeField] private Vector3 entryPoint;
	[SerializeField] private Vector3 actionPoint;
	[SerializeField] private float waitTime;

	// For InVisiable
	[SerializeField] private float disappearTime = 1.0f;
	[SerializeField] private float disappearAlpha = 0.15f;
	[SerializeField] private float minInvisiableTime = 2.0f;	// Disappear
	[SerializeField] private float maxInvisiableTime = 5.0f;
	[SerializeField] private float minVisiableTime = 10.0f;	// Appear
	[SerializeField] private float maxVisiableTime = 15.0f;
	
	// For VisiableSwitch
	[SerializeField] private bool EnableInvisiable = false;
	public bool isInvisible = true;
	[SerializeField] private exSprite[] invisiableSprites;
	/// <summary>
	/// Seconds left in the current visible or invisible phase; it goes negative during the fade
	/// that follows.
	/// </summary>
	public float time = 0.0f;
	private VisiableState state;
	
	// For Reserve
	private bool isUsed = false;

	private Vector2[] defaultScale;
	private Vector2[] targetScale;

	private Color[] defaultColor;
	private Color[] targetColor;
	
	private Color invisibleColor;

	public enum VisiableState {
		Visiable	= 0,
		Invisiable	= 1
	};
	
	#region Override
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[]{entryPoint});
	}
	public override bool IsBusy()
	{
		return isUsed;
	}
	public override bool IsAllBusy() {
		return IsBusy();
	}
	public override bool IsBusyByEntryPoint( int entryPointIndex ) {
		return IsAllBusy();
	}
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}
	protected override void Awake()
	{
		base.Awake();
		isUsed = false;
	}
	#endregion
	public override void TapAction()
	{
		base.TapAction();
		_SetInvisibleColor();
		state = VisiableState.Invisiable;
		// The sprites become fully transparent, and the next reappearance is scheduled from the
		// visible range.
		time = Random.Range(minVisiableTime, maxVisiableTime);
	}
	public VisiableState GetGraveState() {
		return state;
	}
	
	#region Core of VisiableSwitch
	void Start () {
		
		time = Random.Range(minVisiableTime, maxVisiableTime);		
		
		defaultColor	= new Color[invisiableSprites.Length];
		targetColor		= new Color[invisiableSprites.Length];
		defaultScale	= new Vector2[invisiableSprites.Length];
		targetScale		= new Vector2[invisiableSprites.Length];
		
		for (int i = 0; i < invisiableSprites.Length; ++i) {
			exSprite sprite		= invisiableSprites[i];
			Vector2 ps			= (Vector2)RevisionTurn(sprite.scale);
			defaultScale[i]		= ps;
			// The faded target is 1.25 times the default scale with alpha multiplied by
			// disappearAlpha, e.g. alpha 1.0 becomes 0.15 with the default setting.
			Vector2 Size		= ps * 1.25f;
			targetScale[i]		= Size;

			Color pc			= sprite.color;
			defaultColor[i]		= pc;
			pc.a				*= disappearAlpha;
			targetColor[i]		= pc;
		}

		invisibleColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	}
	#endregion
	
	public void Finish (int useFlag) {
		isUsed = false;
	}

	protected override void Update() {
		base.Update();
		
		if (!EnableInvisiable || invisiableSprites.Length == 0)
		{
			return;
		}
		
		// If state of manager is "Fixed", it's not appear or disappear.
		if ( !this.objManager.IsFixed() )
		{
			// While the object is not fixed, the grave stays fully visible and its timer keeps
			// being re-rolled, so the cycle starts fresh once it is fixed.
			this._SetDefaultColor();
			state	= VisiableState.Visiable;
			time	= Random.Range(minVisiableTime, maxVisiableTime);
			return;
		}
		
		time -= Time.deltaTime;
		if (time > 0.0f)
		{
			return;
		}
		
		float f = 0.0f;
		if (state == VisiableState.Visiable)
		{
			// Fading out runs f from 1 to 0 as time goes from 0 to -disappearTime, e.g.
			// disappearTime 1 and time -0.25 give f 0.75; fading in uses f = -time /
			// disappearTime, running from 0 to 1.
			f		= ( disappearTime + time ) / disappearTime;
		}
		else
		{
			f		= -time / disappearTime;
		}
		
		f = Mathf.Clamp01(f);
		
		_SetColor(f);
		
		// After a full disappearTime of blending, the phase flips and a fresh timer comes from the
		// matching min and max pair.
		if (-time > disappearTime)
		{
			if (state == VisiableState.Visiable)
			{
				state	= VisiableState.Invisiable;
				time	= Random.Range(minInvisiableTime, maxInvisiableTime);
			}
			else
			{
				state	= VisiableState.Visiable;
				time	= Random.Range(minVisiableTime, maxVisiableTime);
			}
		}
	}
	
	private void _SetDefaultColor()
	{
		for (int i = 0; i < invisiableSprites.Length; ++i)
		{
			exSprite sprite	= invisiableSprites[i];
			sprite.color	= defaultColor[i];
			sprite.scale	= (Vector2)RevisionTurn(defaultScale[i]);
		}
	}
	
	private void _SetInvisibleColor()
	{
		for (int i = 0; i < invisiableSprites.Length; ++i)
		{
			exSprite sprite = invisiableSprites[i];
			sprite.color	= invisibleColor;
			sprite.scale	= (Vector2)RevisionTurn(defaultScale[i]);
		}
	}
	
	private void _SetColor(float a)
	{
		for (int i = 0; i < invisiableSprites.Length; ++i)
		{
			exSprite sprite	= invisiableSprites[i];
			// An a of 1 gives the default look and an a of 0 gives the faded target.
			sprite.color	= Color.Lerp(targetColor[i], defaultColor[i], a);
			Vector2 size	= Vector2.Lerp(targetScale[i], defaultScale[i], a);
			sprite.scale	= (Vector2)RevisionTurn(size);
		}
	}

	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		// While hidden with time left, the timer is capped at one second so fading in starts
		// within a second, and the character is refused.
		if ( state == VisiableState.Invisiable
			&& time > 0.0f ) {
			// visiability of Grave is high when character tapped.
			time = Mathf.Min(time, 1.0f);
			return null;
		}
		if (isUsed) {
			return null;
		}
		
		Vector3 localPos = chara.transform.localPosition - this.transform.localPosition;
		if ((RevisionTurn(entryPoint) - localPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
			return null;
		}
		Grave.RoutineParam param = new Grave.RoutineParam();

		param.entryPoint = RevisionTurn(entryPoint);
		param.actionPoint = RevisionTurn(actionPoint);
		param.waitTime = waitTime;
		// isUsed stays set until Finish clears it.
		this.isUsed = true;
		return CreateParam(changeState, param);
	}
}
