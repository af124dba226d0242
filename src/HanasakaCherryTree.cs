/*
 * Runs a decoration tree that switches between a withered look and a blooming look, and that one
 * character at a time can use. IsUsable claims the tree for a character standing near an entry
 * point, but only while the tree is withered and free, and it sets m_IsBusy until Finish is
 * called. RecoverTree, called by the user of the tree, makes it bloom. Update then counts up to a
 * random wither time and withers it again, sometimes sending a free cat over. Tapping a blooming
 * tree withers it at once, and RequestEffect spawns a delayed one-shot particle that is mirrored
 * on x when the owner has turned.
 */
using UnityEngine;
using System.Collections;

public class HanasakaCherryTree : DecopartsManager 
{
	[SerializeField]
	public Vector3[] entryPoints;

	[SerializeField]
	public Vector3[] actionPoints;

	[SerializeField]
	public int minActionCount = 2;
	[SerializeField]
	public int maxActionCount = 2;

	[SerializeField]
	public float m_ActionWaitTime = 2f;
	[SerializeField]
	public float m_RecoverWaitTime = 2f;

	[SerializeField]
	public float minWitherTime = 120;
	[SerializeField]
	public float maxWitherTime = 600;
	[SerializeField]
	public float callWhenWither = 0.3f;

	[SerializeField]
	public	GameObject	  afterGameObject;

	[SerializeField]
	public	GameObject  afterGameObjectEffect;

	[SerializeField]
	public	GameObject  beforeGameObject;

	[SerializeField]
	public	bool		m_IsWither = true;

	[SerializeField]
	public float	m_DeltaTime;

	[SerializeField]
	public OneShot m_OneShotEffetct;

	[SerializeField]
	public OneShot m_OneShotEffetctTurn;

	[SerializeField]
	public Vector3 m_OneShotPos;

	[SerializeField]
	public float   m_OnShotTime;

	[SerializeField]
	public float   m_EffectWaitTime;

	float m_WitherTime;
	bool m_IsBusy;

	[System.Serializable]
	public class RoutineParam 
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
	}

	public override Vector3[] GetEntryPoints() 
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy() 
	{
		return m_IsBusy;
	}

	public override bool IsAllBusy() 
	{
		return IsBusy();
	}
	public override bool IsPlayingAnimation() 
	{
		// Reports true while busy or while in bloom, so a blooming tree counts as animating even
		// when no character is using it.
		if( IsBusy() || ( m_IsWither != true ) )
			return true;
		return false;   
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex ) 
	{
		return IsBusy ();
	}
	protected override void Awake() 
	{
		base.Awake();
		// Wither duration is a float drawn between minWitherTime and maxWitherTime; with the
		// defaults that is 120 to 600 seconds.
		m_WitherTime = Random.Range( minWitherTime , maxWitherTime );
	}

	protected override void Update() 
	{
		base.Update();

		// The timer only advances while the tree blooms, so a withered tree stays withered until
		// something recovers it.
		if( m_IsWither == false ){

			m_DeltaTime += Time.deltaTime;

			// For example, with m_WitherTime 300 the tree withers once just over 300 s of bloom
			// have passed; the counter restarts from 0 and a fresh duration is drawn for the next
			// bloom.
			if( m_DeltaTime > m_WitherTime ){

				m_DeltaTime = 0;
				WitherTree();
				m_WitherTime = Random.Range( minWitherTime , maxWitherTime );

				// With callWhenWither at 0.3, about 30% of timed witherings call a free cat to
				// this decoration.
				if( Random.value < callWhenWither ){
					CatController.GotoFreeCatToDecoparts( objManager, false , 1 );
				}
			}
		}
	}

	// 処理が終わったら呼ばないとハマる
	public void Finish() 
	{
		// Clears the single flag set in IsUsable; while it stays set, IsUsable skips every entry
		// point and returns null.
		m_IsBusy = false;
	}

	protected override Param IsUsable( Character chara ) 
	{
		// The character's offset goes through RevisionTurn so that it can be compared directly
		// with the unturned entryPoints; the chosen points are converted later with
		// TransformPoint.
		Vector3 currentPosition = RevisionTurn(chara.transform.localPosition - transform.localPosition);
		for( int i = 0, n = entryPoints.Length; i < n; i++ ) {
			Vector3 entryPoint = entryPoints[i];
			if((entryPoint - currentPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				continue;

			// The busy and wither checks sit inside the loop, so failing either one makes every
			// entry point skip and the method returns null.
			if( m_IsBusy == true )
				continue;

			if( m_IsWither == false )
				continue;

			m_IsBusy = true;
			var param = new RoutineParam();
			param.entryPoint  = TransformPoint(entryPoint);
			// actionPoints is read with the same index as entryPoints, so it needs at least as
			// many elements.
			param.actionPoint = TransformPoint(actionPoints[i]);
			return CreateParam( CharacterState.Decoparts_HanasakaCherryTree, param );
		}
		return null;
	}

	void WitherTree () 
	{
		// 枯らす

		beforeGameObject.SetActive (true);
		// Both objects stay active and cross-fade: the withered look fades in, the blooming look
		// fades out, and the bloom effect object is switched off.
		afterGameObject.SetActive (true); 
		afterGameObjectEffect.SetActive(false);
		beforeGameObject.GetComponent<Animation>().Play("HanasakaCherryTreeFadeIn");
		afterGameObject.GetComponent<Animation>().Play("HanasakaCherryTreeFadeOut");
		m_IsWither = true;

	}

	public void RecoverTree () 
	{
		// 桜を咲かせる

		beforeGameObject.SetActive (true);
		afterGameObject.SetActive (true);
		// Reverse of WitherTree: it turns the bloom effect on, cross-fades the other way, and
		// clearing m_IsWither starts the wither timer in Update.
		afterGameObjectEffect.SetActive(true);

		beforeGameObject.GetComponent<Animation>().Play("HanasakaCherryTreeFadeOut");
		afterGameObject.GetComponent<Animation>().Play("HanasakaCherryTreeFadeIn");
		m_IsWither = false;

	}

	public void RequestEffect()
	{
		StartCoroutine( _RequestEffect()  );
	}

	public IEnumerator _RequestEffect()
	{
		yield return new WaitForSeconds( m_EffectWaitTime );

		OneShot particle = null;

		// A turned owner gets the other prefab and m_OneShotPos with x negated, so the particle
		// appears on the mirrored side.
		if( objManager.HasTurned == true ){
			particle = (OneShot)Instantiate( m_OneShotEffetctTurn );
			particle.transform.parent        = transform;
			particle.transform.localScale    = Vector3.one;
			particle.transform.localPosition = new Vector3( m_OneShotPos.x * -1 , m_OneShotPos.y , m_OneShotPos.z );
		}else{
			particle = (OneShot)Instantiate( m_OneShotEffetct );
			particle.transform.parent        = transform;
			particle.transform.localScale    = Vector3.one;
			particle.transform.localPosition = new Vector3( m_OneShotPos.x , m_OneShotPos.y , m_OneShotPos.z );
		}
		// The lifetime m_OnShotTime is applied only when a OneShot component is found on the
		// spawned object.
		OneShot oneshot = particle.GetComponent<OneShot>();
		if( oneshot != null)
			oneshot.SetOneShot( m_OnShotTime );

	}

	public override void TapAction() 
	{
		// Tapping acts only on a blooming tree and withers it directly, without the random cat
		// call that Update makes.
		if( m_IsWither == false )
			WitherTree();
	}

}
