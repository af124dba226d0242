/*
 * Animates a parade car that shows one of two sprite hierarchies, front and back, depending on its
 * direction. Awake records every exSprite under frontObj and backObj with its starting local
 * position, and the pose of up to four optional dust particle systems. UpdateSprite can then
 * mirror from those originals on every call instead of compounding changes. UpdateBase plays
 * sprite clip 0 with dust while moving and clip 1 without dust once stopped or complete. While
 * moving, it also plays seNo at random 5 to 10 second intervals.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// パレードの動物くん.
/// </summary>
public class ParadeAnimal : ParadeCarBase
{
	/// <summary>
	/// Pairs a sprite with its local position captured in Awake. UpdateSprite always mirrors from
	/// this stored value.
	/// </summary>
	public class SpriteData
	{
		public exSprite sprite = null;
		public Vector3 pos = Vector3.zero;
	}	

	public GameObject frontObj = null;
	public GameObject backObj = null;

	/// <summary>
	/// When set to SoundManager.SE.None, no sound is played.
	/// </summary>
	public SoundManager.SE seNo;
	
	/// <summary>
	/// SpriteAnim reads clip indices 0 and 1, so every entry needs at least two clips.
	/// </summary>
	public exSpriteAnimation[] spriteAnim = null;
	
	private List<SpriteData> m_frontSprites = new List<SpriteData>();
	private List<SpriteData> m_backSprites = new List<SpriteData>();
	
	public ParticleSystem effectStartDustFront1 = null;
	public ParticleSystem effectStartDustFront2 = null;
	public ParticleSystem effectStartDustBack1 = null;
	public ParticleSystem effectStartDustBack2 = null;
	
	/// <summary>
	/// These stay Vector3.zero for any particle system that is not assigned.
	/// </summary>
	private Vector3 m_EffectStartDustFrontPos1 = Vector3.zero;
	private Vector3 m_EffectStartDustFrontPos2 = Vector3.zero;
	private Vector3 m_EffectStartDustBackPos1 = Vector3.zero;
	private Vector3 m_EffectStartDustBackPos2 = Vector3.zero;
	
	private Vector3 m_EffectStartDustFrontRot1 = Vector3.zero;
	private Vector3 m_EffectStartDustFrontRot2 = Vector3.zero;
	private Vector3 m_EffectStartDustBackRot1 = Vector3.zero;
	private Vector3 m_EffectStartDustBackRot2 = Vector3.zero;
	
	/// <summary>
	/// A value of 0 makes the sound play on the next moving frame.
	/// </summary>
	private float m_soundTimer = 0f;	
	
	public override void ClearBase()
	{
		base.ClearBase();
		
		// Passes clear = true, so emitted particles are removed as well, but only for systems
		// whose emission is currently on.
		EffectStarDustFront(false,true);
		EffectStarDustBack(false,true);
	}
	
	void Awake()
	{
		// Collects the root's sprite first, then recurses depth-first through the children in
		// order.
		this.GetSprites(frontObj.transform, ref m_frontSprites);
		this.GetSprites(backObj.transform, ref m_backSprites);
		
		if(effectStartDustFront1!=null)
		{
			m_EffectStartDustFrontRot1 = effectStartDustFront1.transform.localRotation.eulerAngles;
			m_EffectStartDustFrontPos1 = effectStartDustFront1.transform.localPosition;
		}
		if(effectStartDustFront2!=null)
		{
			m_EffectStartDustFrontRot2 = effectStartDustFront2.transform.localRotation.eulerAngles;
			m_EffectStartDustFrontPos2 = effectStartDustFront2.transform.localPosition;
		}
		if(effectStartDustBack1!=null)
		{
			m_EffectStartDustBackRot1 = effectStartDustBack1.transform.localRotation.eulerAngles;
			m_EffectStartDustBackPos1 = effectStartDustBack1.transform.localPosition;
		}
		if(effectStartDustBack2!=null)
		{
			m_EffectStartDustBackRot2 = effectStartDustBack2.transform.localRotation.eulerAngles;
			m_EffectStartDustBackPos2 = effectStartDustBack2.transform.localPosition;
		}

	}
	
	private void GetSprites( Transform _root, ref List<SpriteData> _list )
	{
		var _sprite = _root.GetComponent<exSprite>();
		if(_sprite != null)
		{
			SpriteData start = new SpriteData();
			start.sprite = _sprite;
			start.pos = _sprite.transform.localPosition;
			_list.Add(start);
		}
		for(int i = 0; i<_root.childCount; i++)
		{
			Transform _tmp = _root.GetChild(i);
			this.GetSprites( _tmp, ref _list );
		}
	}

	public void EffectStarDustFront( bool act, bool clear = true)
	{
		// A system is changed only when its emission differs from act, so calling this every frame
		// with the same value does nothing. Clear runs before Play when both apply.
		if (effectStartDustFront1 != null && effectStartDustFront1.enableEmission != act) { 
			effectStartDustFront1.enableEmission = act;
			
			if( clear == true ){
				effectStartDustFront1.Clear();
			}
			if( act == true ){
				effectStartDustFront1.Play();
			}
		}
		if (effectStartDustFront2 != null && effectStartDustFront2.enableEmission != act) { 
			effectStartDustFront2.enableEmission = act;
			
			if( clear == true ){
				effectStartDustFront2.Clear();
			}
			if( act == true ){
				effectStartDustFront2.Play();
			}
		}
	}
	
	public void EffectStarDustBack( bool act, bool clear = true)
	{
		if(effectStartDustBack1 != null && effectStartDustBack1.enableEmission != act) { 
			effectStartDustBack1.enableEmission = act;
			
			if( clear == true ){
				effectStartDustBack1.Clear();
			}
			if( act == true ){
				effectStartDustBack1.Play();
			}
		}
		if(effectStartDustBack2 != null && effectStartDustBack2.enableEmission != act) { 
			effectStartDustBack2.enableEmission = act;
			
			if( clear == true ){
				effectStartDustBack2.Clear();
			}
			if( act == true ){
				effectStartDustBack2.Play();
			}
		}
	}
	
	/// <summary>
	/// Root範囲の探索アクション.
	/// </summary>
	public override void RootSearchAction()
	{
		// The method returns on both paths, so its only effect is the CheckRideChara call.
		if(CheckRideChara() == false){
			return;
		}
	}
	
	public override void UpdateSprite()
	{
		// Left gives scale 1 and front true; Back gives 1 and false; Right gives -1 and false;
		// BackRight gives -1 and true. Any other direction keeps 1 and false.
		bool front = false;
		Vector3 scale = new Vector3(1, 1, 1);
		if (nowDirection == Character.DIRECTION.Left) {
			scale.x = Mathf.Abs(scale.x);//1
			front = true;
		}
		if (nowDirection == Character.DIRECTION.Back) {
			scale.x = Mathf.Abs(scale.x);//1
			front = false;
		}
		if (nowDirection == Character.DIRECTION.Right) {
			scale.x = -Mathf.Abs(scale.x);//-1
			front = false; 
		}
		if (nowDirection == Character.DIRECTION.BackRight) {
			scale.x = -Mathf.Abs(scale.x);//-1
			front = true;
		}
		
		foreach(SpriteData _data in m_frontSprites)
		{
			// The absolute value is multiplied by the sign, so repeated calls do not flip the
			// scale back and forth.
			_data.sprite.scale = new Vector2(
			Mathf.Abs(_data.sprite.scale.x) * scale.x,
			Mathf.Abs(_data.sprite.scale.y) * scale.y);

			
			Vector3 pos = _data.pos;
			// Example: a stored x of 0.5 facing Right (front false) puts front sprites at -0.5,
			// while back sprites below use the opposite sign and stay at 0.5.
			_data.sprite.transform.localPosition = new Vector3(pos.x * (front ? 1f : -1f), pos.y, pos.z);
		}
		foreach(SpriteData _data in m_backSprites)
		{
			_data.sprite.scale = new Vector2(
			Mathf.Abs(_data.sprite.scale.x) * scale.x,
			Mathf.Abs(_data.sprite.scale.y) * scale.y);
			
			Vector3 pos = _data.pos;
			_data.sprite.transform.localPosition = new Vector3(pos.x * (front ? -1f : 1f), pos.y, pos.z);
		}


		// Directions outside these four leave both objects' active states unchanged.
		if (nowDirection == Character.DIRECTION.Back ||
			nowDirection == Character.DIRECTION.BackRight) {
			frontObj.SetActive(false);
			backObj.SetActive(true);
		} else if (nowDirection == Character.DIRECTION.Left ||
				   nowDirection == Character.DIRECTION.Right) {
			frontObj.SetActive(true);
			backObj.SetActive(false);
		}


		if(effectStartDustFront1 != null)
		{
			Vector3 rot = m_EffectStartDustFrontRot1;
			// The front dust rotates an extra 90 degrees about z when front is false. The back
			// dust below adds -180 or -50 degrees when front is true.
			effectStartDustFront1.transform.localRotation = Quaternion.Euler(rot.x, rot.y, rot.z + (front ? 0f : 90f));
			
			Vector3 pos = m_EffectStartDustFrontPos1;
			// The x offset is mirrored by the same sign as the sprites, always starting from the
			// cached position.
			pos.x = scale.x * pos.x;
			effectStartDustFront1.transform.localPosition = pos;
		}
		
		if(effectStartDustFront2 != null)
		{
			Vector3 rot = m_EffectStartDustFrontRot2;
			effectStartDustFront2.transform.localRotation = Quaternion.Euler(rot.x, rot.y, rot.z + (front ? 0f : 90f));

			Vector3 pos = m_EffectStartDustFrontPos2;
			pos.x = scale.x * pos.x;
			effectStartDustFront2.transform.localPosition = pos;
		}

		if(effectStartDustBack1 != null)
		{
			Vector3 rot = m_EffectStartDustBackRot1;
			effectStartDustBack1.transform.localRotation = Quaternion.Euler(rot.x, rot.y, rot.z + (front ? -180f : 0f));
			
			Vector3 pos = m_EffectStartDustBackPos1;
			pos.x = scale.x * pos.x;
			effectStartDustBack1.transform.localPosition = pos;
		}

		if(effectStartDustBack2 != null)
		{
			Vector3 rot = m_EffectStartDustBackRot2;
			effectStartDustBack2.transform.localRotation = Quaternion.Euler(rot.x, rot.y, rot.z + (front ? -50f : 0f));

			Vector3 pos = m_EffectStartDustBackPos2;
			pos.x = scale.x * pos.x;
			effectStartDustBack2.transform.localPosition = pos;
		}

	}
	
	public override void UpdateCharaAnime()
	{
		if (IsMoving()) {
			// Both branches set Sit2. When not moving, charaAnime is left untouched.
			if (nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.BackRight) {
				charaAnime = CharaAnime.Sit2;
			} else {
				charaAnime = CharaAnime.Sit2;
			}
		}
	}
	
	private void SpriteAnim(int index)
	{
		for(int j = 0; j<spriteAnim.Length; j++)
		{
			// The clip is looked up by index, so the index must exist in every component's
			// animations list.
			string clipName = spriteAnim[j].animations[index].name; 
			// A clip that is already playing is not restarted.
			if(spriteAnim[j].IsPlaying(clipName) == false)
			{
				spriteAnim[j].Play(clipName);
			}
		}
	}
	
	public override void UpdateBase()
	{
		if (IsMoving()) {
			// Movement counts as finished once moveTime reaches 1 and the state is MOVE_COMPLETE.
			if (moveTime >= 1f && IsState(STATE.MOVE_COMPLETE)) {
				SpriteAnim(1);
				// Passes clear = false, so particles already emitted fade out naturally.
				EffectStarDustFront(false, false);
				EffectStarDustBack(false, false);
			} else {
				SpriteAnim(0);
				EffectStarDustFront(true, false);
				EffectStarDustBack(true, false);
			}
				
			m_soundTimer -= Time.deltaTime;
			if (m_soundTimer <= 0) {
				if (seNo != SoundManager.SE.None) {
					SoundManager.GetInstance().Play(seNo, -1);
				}
				// The next sound is scheduled at a random float between 5 and 10 seconds.
				m_soundTimer = Random.Range(5f, 10f);
			}
		} else {
			
			SpriteAnim(1);
			
			EffectStarDustFront(false, false);
			EffectStarDustBack(false, false);
			
			// Resetting to 0 makes the sound play on the first frame after movement resumes.
			m_soundTimer = 0;
			
		}
	}
}
