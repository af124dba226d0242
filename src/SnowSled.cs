/*
 * Drives one sled under a SnowyMountain parent: it counts seated riders and swaps its child
 * sprites, facing and snow spray to match the route point it is given. Awake collects the parent
 * mountain, the child sprites and animations, and the spray emitter, so the other methods rely on
 * it having run. Assign and Release bracket a ride, UpdateTransform repaints the sled for each
 * route point, and ResetSledParams returns every sprite to the mountain's default frame.
 */
using UnityEngine;

public class SnowSled : MonoBehaviour
{
	/// <summary>
	/// Assign refuses once the count reaches this value, so with one the sled holds a single rider.
	/// </summary>
	private const int sitLimitCount = 1;

	[SerializeField]
	private GameObject snowSpray;

	[SerializeField]
	private Animation appearAnimation;

	private SnowyMountain mountain;
	private Transform anchor;
	private ParticleEmitter emitter;
	private exSprite[] sledSprites;
	private exSpriteAnimation[] sledAnimations;
	/// <summary>
	/// Atlas index last applied to each entry of sledSprites, kept in the same order; Awake seeds
	/// it with int.MinValue so the first comparison in _SetSprite fails and each sprite gets set.
	/// </summary>
	private int[] currentIndexes;
	private int sitCount;
	private CharaAnime charaAnime;

	[SerializeField]
	private string spritePrefix = string.Empty;

	private CharaTransform charaTransform = new CharaTransform();

	/// <summary>
	/// Writes this sled into the caller's param and takes a seat; when no seat is left it returns
	/// false and leaves param untouched.
	/// </summary>
	public bool Assign(SnowyMountain.RoutineParam param)
	{
		if( Full ) {
			return false;
		}
		param.sled = this;
		sitCount++;
		return true;
	}

	public void Release()
	{
		// Frees every seat at once, whatever the count was.
		sitCount = 0;
	}

	public bool Full
	{
		get { return sitCount == sitLimitCount; }
	}

	public bool Empty
	{
		get { return sitCount == 0; }
	}

	private void Awake()
	{
		mountain = transform.parent.GetComponent<SnowyMountain>();
		sledSprites = transform.GetComponentsInChildren<exSprite>(true);
		sledAnimations = transform.GetComponentsInChildren<exSpriteAnimation>(true);
		emitter = snowSpray.GetComponent<ParticleEmitter>();
		currentIndexes = new int[sledSprites.Length];
		for( int i = 0; i < currentIndexes.Length; ++i ) {
			currentIndexes[i] = int.MinValue;
		}
	}

	public void PlayAppearAnimation()
	{
		appearAnimation.Play();
	}

	private void _SetSprite(SnowyMountain.Route route)
	{
		Vector2 scale = sledSprites[0].scale;
		// XOR: a route flagged isTurn flips the sled against the mountain's own facing, so a
		// turned mountain on a turned route faces the unturned way again.
		bool turned = mountain.IsTurned() ^ route.isTurn;
		// Only the sign of x changes and the magnitude from the first sprite is kept, e.g. 1.2
		// becomes -1.2 when turned.
		scale.x = turned ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
		exAtlas atlas = sledSprites[0].atlas;
		// When the route disables the sled, sprites and spray are left as they were.
		if( route.disableSled ) {
			return;
		}
		if( route.isSpray ) {
			snowSpray.SetActive(true);
			// Spray goes up and along the facing: (3,3,0) normally, with x mirrored to -3 when
			// turned.
			emitter.worldVelocity = turned ? new Vector3(-3f, 3f, 0f) : new Vector3(3f, 3f, 0f);
		} else {
			snowSpray.SetActive(false);
		}
		for( int i = 0; i < sledSprites.Length; ++i ) {
			exSprite sprite = sledSprites[i];
			// Frame name is prefix + child name + "_" + spriteIndex, e.g. an empty prefix, child
			// "body" and index 2 give "body_2".
			string spriteName = spritePrefix + sprite.name + "_" + route.spriteIndex;
			int index = atlas.GetIndexByName(spriteName);
			// Sprites already showing this index are skipped, so a reload happens only when the
			// frame changes; a missing frame's negative index is cached too, so the hidden
			// renderer is not touched again.
			if( currentIndexes[i] == index ) {
				continue;
			}
			currentIndexes[i] = index;
			// A negative index means the atlas has no frame of that name for this route, so the
			// child is hidden instead of loaded.
			if( index < 0 ) {
				sprite.GetComponent<Renderer>().enabled = false;
			} else {
				sprite.GetComponent<Renderer>().enabled = true;
				sprite.scale = scale;
				// Any pending load is cancelled before the new frame is requested at high
				// priority.
				sprite.CancelLoad();
				SpriteUtility.SetSpriteFromName(sprite, spriteName, ItemMaterialType.Default);
				sprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);
				DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite);
			}
		}
	}

	public CharaTransform GetCharaTransform()
	{
		return charaTransform;
	}

	public CharaAnime GetCharaAnime()
	{
		return charaAnime;
	}

	public void UpdateTransform(SnowyMountain.Route route)
	{
		_SetSprite(route);
	}

	public void PlaySledAnimations()
	{
		foreach( exSpriteAnimation animation in sledAnimations ) {
			animation.Play(animation.defaultAnimation.name);
		}
	}

	public void ResetSledParams()
	{
		snowSpray.SetActive(false);
		foreach( exSprite sprite in sledSprites ) {
			// Unlike _SetSprite, this ignores currentIndexes, scale and renderer state and reloads
			// every sprite with the mountain's default frame.
			string spriteName = spritePrefix + sprite.name + "_" + mountain.defaultSpriteNum;
			sprite.CancelLoad();
			SpriteUtility.SetSpriteFromName(sprite, spriteName, ItemMaterialType.Default);
			sprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite);
		}
	}
}
