/*
 * Runs a balloon ride. Characters claim entry points as bits in m_enteringFlag and report arrival
 * with SetReady into m_readyFlag; the first report starts FlyAction. That coroutine waits up to
 * ten seconds for every entrant to be ready, then plays the lift animation. While it plays, the
 * base sprite's offset follows the rising base, until the animation ends or everyone has left.
 * Finish clears a rider's bits, and ResetAll restores the balloon, shadow and sprite to the
 * defaults cached in Awake.
 */
using UnityEngine;
using System.Collections;


	public class VehicleAirship : DecopartsManager
	{
		[SerializeField]
		protected Vector3[] m_entryPoints;
		
		[SerializeField]
		protected Vector3[] m_jumpPoints;

		[SerializeField]
		protected Vector3[] m_jumpEndPoints;
		
		[SerializeField]
		protected Vector3[] m_waitPoints;
		
		[SerializeField]
		protected exSprite m_shadow;
		
		[SerializeField]
		private Animation m_liftAnimation;
		
		[SerializeField]
		private Transform m_baseTrans;
		
		[SerializeField]
		private exSprite m_baseSprite;
		
		[SerializeField]
		private SequencialAnime m_seqAnime;

		
		[SerializeField] protected int m_maxEnteringCount=1;
		
		private int m_enteringFlag;

		private int m_readyFlag;

		private bool m_isFly;
		
		//コンテンツ終了時にバルーンが止まるバグの対処に使用するフラグ
		private bool m_isCanceled;
		
		private Vector3 m_balloonDefaultLocalPosition;
		
		private Vector2 m_baseSpriteOffset;
		
		private readonly Vector2 m_shadowDefaultScale = new Vector2(0.027f,0.027f); 
		
		private static string ANIM_BALLOON_LIFT      = "AirShipAnimation";
		private static string ANIM_BALLOON_LIFT_TURN = "AirShipAnimation___turn";
		
		public class RoutineParam
		{
			public Vector3 entryPoint;
			public Vector3 jumpPoint;
			public Vector3 jumpEndPoint;
			public Vector3 waitPoint;
			public float offsetY;
			public int no;
		}
		
		public override Vector3[] GetEntryPoints()
		{
			return RevisionTurn(m_entryPoints);
		}
		
		public override bool IsBusy()
		{
			return (m_enteringFlag != 0);
		}

		public override bool IsAllBusy()
		{
			// With m_maxEnteringCount 1 the mask is 1, so the first rider fills it.
			return (m_enteringFlag == (1 << m_maxEnteringCount) - 1);
		}
		
		public override bool IsBusyByEntryPoint(int i)
		{
			return IsAllBusy();
		}

		public override bool IsPlayingAnimation()
		{
			return IsAllBusy();
		}

		public void Finish(int no)
		{
			// Masking with 31 keeps the shift within an int's 32 bits. Both flags are cleared so
			// the rider no longer counts as entering or ready.
			m_enteringFlag &= ~(1 << (no & 31));
			m_readyFlag &= ~(1 << (no & 31));
		}

		protected override void Awake()
		{
			base.Awake();
			
			m_enteringFlag = 0;
			m_readyFlag = 0;
			// FlyAction measures the lift from these cached defaults and ResetAll restores them,
			// so Awake must run before either.
			m_baseSpriteOffset = m_baseSprite.offset;
			m_balloonDefaultLocalPosition = m_baseTrans.localPosition;
		}

		protected override DecopartsManager.Param IsUsable(Character chara)
		{
			if (IsAllBusy())
			{
				return null;
			}

			Vector3 catPos = chara.transform.localPosition - transform.localPosition;
		
			for (int i = 0; i < m_entryPoints.Length; ++i)
			{
				if ((m_enteringFlag & (1 << i)) != 0)
				{
					continue;
				}
				Vector3 tPos = RevisionTurn(m_entryPoints[i]);
				
				// Distance is checked on x and y only, ignoring depth.
				Vector2 tp = new Vector2(tPos.x, tPos.y);
				Vector2 cp = new Vector2(catPos.x, catPos.y);
				
				if ((tp - cp).sqrMagnitude > DecopartsManager.ENTRY_DISTANCE_LIMIT_SQR)
				{
					continue;
				}
				
				SetEnterFlag(i);

				// offsetY is the height of the transformed wait point above the transformed base
				// position.
				RoutineParam param = new RoutineParam()
				{
					entryPoint = TransformPoint(m_entryPoints[i]),
					jumpPoint = TransformPoint(m_jumpPoints[i]),
					jumpEndPoint = TransformPoint(m_jumpEndPoints[i]),
					waitPoint = TransformPoint(m_waitPoints[i]),
					offsetY = TransformPoint(m_waitPoints[i]).y - TransformPoint(m_baseTrans.localPosition).y,
					no = i
				};
				return CreateParam(CharacterState.Decoparts_VehicleAirship, param);
			}
			return null;
		}
		
		private void SetEnterFlag(int no)
		{
			m_enteringFlag |= (1 << (no & 31));
		}
		
		public Vector3 GetBasePosition()
		{
			return m_baseTrans.position;
		}

		public void SetReady(int no)
		{
			// Only the first ready rider restarts the coroutine. Stopping it by name first keeps a
			// second FlyAction from running alongside.
			if (m_readyFlag == 0)
			{
				StopCoroutine("FlyAction");
				StartCoroutine("FlyAction");
			}
			m_readyFlag |= (1 << (no & 31));
		}
		
		public bool IsFlying()
		{
			return m_isFly;
		}
		
		public void ResetAll()
		{
			//コンテンツ終了時にバルーンが止まるバグの対処
			m_liftAnimation.Stop(ANIM_BALLOON_LIFT);
			m_liftAnimation.Stop(ANIM_BALLOON_LIFT_TURN);
			
			m_baseTrans.localPosition = m_balloonDefaultLocalPosition;
			m_shadow.scale = m_shadowDefaultScale;
			if(IsTurned()) m_shadow.scale = new Vector2(m_shadow.scale.x*-1,m_shadow.scale.y);
			m_baseSprite.offset = m_baseSpriteOffset;
			m_isCanceled = true;
		}

		IEnumerator FlyAction()
		{
			float timer = 10f;
			m_isFly = false;
			// The wait ends once every entrant is ready or after ten seconds, whichever comes
			// first.
			while(timer>0&&m_readyFlag != m_enteringFlag)
			{
				yield return null;
				timer -= Time.deltaTime;
			}
			// If all riders left during the wait, the balloon does not fly.
			if( !IsBusy() ) yield break;
			StartFly();
			if(m_seqAnime != null) m_seqAnime.Play("Fly",true);
			while (m_liftAnimation.IsPlaying(!IsTurned() ? ANIM_BALLOON_LIFT : ANIM_BALLOON_LIFT_TURN) && m_enteringFlag != 0)
			{
				// For example, if the base has risen 0.3 above its default, the sprite's y offset
				// becomes its cached y plus 0.3.
				m_baseSprite.offset = new Vector2( m_baseSprite.offset.x , m_baseSpriteOffset.y + (m_baseTrans.localPosition.y-m_balloonDefaultLocalPosition.y) );
				yield return null;
			}
			if(m_seqAnime != null)
				m_seqAnime.Stop();
			
			m_isFly = false;
		}
		
		private void StartFly()
		{
			m_liftAnimation.Play(!IsTurned() ? ANIM_BALLOON_LIFT : ANIM_BALLOON_LIFT_TURN);
			m_isFly = true;
		}
	}
