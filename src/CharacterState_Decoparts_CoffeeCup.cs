/*
 * Runs a character's ride in a coffee cup: it asks the ride for a seat, boards it, follows the
 * cup's motion while seated and then gets off, sometimes tumbling. DecopartsRoutine gets a
 * RoutineParam from CoffeeCup.Assign and keeps it and its cup in fields that _GetOn, _Sit, _GetOff
 * and the exit helpers read. Sitting lasts until an abort or until GetOff sets getoff.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_CoffeeCup : CharacterState_DecopartsBase
	{
		private CoffeeCup.RoutineParam param;
		private CoffeeCup coffeecup;
		private Cup			cup;
		private bool			getoff;

		public bool DoesGetOn
			{ get; private set; }

		public CharacterState_Decoparts_CoffeeCup( Character chara, CharacterAnimeManager anime, System.Object param, bool resume ) : base ( chara, anime, CharacterState.Decoparts_CoffeeCup )
		{
		}

		public override void OnFinished ()
			{
			base.OnFinished ();
			playing = false;
			// Puts the character back to normal size and, if a seat was assigned, gives the seat
			// and the cup place back.
			_ResetCharaSize();
			if ( param != null )
				{
				if ( coffeecup != null )
					coffeecup.Release (param);
				if ( cup != null )
					cup.Leave (param);
				}
			RestoreShadow();
			}

		private void _ResetCharaSize()
			{
			character.transform.localScale = Vector3.one;
			}

		protected override IEnumerator DecopartsRoutine ( System.Object param_, bool resumed )
			{

			DoesGetOn = false;

			coffeecup = (CoffeeCup)decoparts;
			// A null param means no seat was given; the character shows its disappointment and
			// leaves the state.
			param = coffeecup.Assign (this);
			if ( param == null )
				{
				PlayAngryOrHeartBrokenAnimeAsync ();
				yield return null;
				QuitCurrentState();
				yield break;
				}
			
			cup = param.cup;
			
			playing = true;
			
			RunAsyncAndBlockedResume(_GetOn());
			yield return null;

			RunAsyncAndBlockedResume(_Sit());
			yield return null;

			// On abort the character skips the normal walk-off and jumps straight from its cup
			// place toward the nearest exit point.
			if ( !RequestingAbort() ) {
				RunAsyncAndBlockedResume(_GetOff());
				yield return null;
	
				coffeecup.Release (param);
				}
			else
				{
				coffeecup.Release (param);
				_ResetCharaSize();
				PlayJumpMotionToGroundAsync (new GetBasePositionDelegate (_GetExitPoint),
											 new GetBasePositionDelegate( _GetPositionOnCup ),
				                             new Vector3 (0, 0.5f, 0),
				                             DEFAULT_JUMP_SPEED,
				                             DEFAULT_JUMP_HEIGHT);
				yield return null;		
				}

			}

		public void GetOff()
			{
			getoff = true;
			}

		IEnumerator _GetOn()
			{
			MovePathAsync( coffeecup.GetGetOnPath( param ), 0.7f );
			yield return null;
			cup.Enter (param);
			character.transform.localScale = Vector3.one * coffeecup.charaScaleInCup;
			Cup.CharaInfo		info;
			info = cup.GetCharaInfo( param );
			SetLookDirection( info.position );
			Vector3				p	= info.position;
			p = _RevisionToCupCenter( p ) + new Vector3( 0.0f, 0.3f, 0.0f );
			PlayJumpMotionAsync( p ,
			                     DEFAULT_JUMP_SPEED,
								 1.5f );
			yield return null;
			DoesGetOn = true;
			}

		Vector3 _RevisionToCupCenter(Vector3 p)
			{
			// Shifts p by 0.2 units toward the cup center in x and y only; for example, p (1, 0,
			// 0) with center (0, 0, 5) becomes (0.8, 0, 0), and a p already on the center in x and
			// y stays put.
			Vector3 toC = cup.GetCupCenter() - p; 
			toC.z = 0;
			p += toC.normalized * 0.2f;
			return p;
			}

		IEnumerator _Tumble()
			{
			animeManager.Play ( CharaAnime.Tumble1 );
			WaitForSecond ( Random.Range ( 1.0f, 2.0f ) );
			yield return null;
			PlayAnimeAsync ( CharaAnime.Tumble2, false );
			yield return null;
			}

		IEnumerator _GetOff()
			{
			MovePath		path			= coffeecup.GetGetOffPath( param );

			WaitForSecond ( Random.Range ( 0.0f, 1.0f ) );
			yield return null;

			SetLookDirection( path.points[0].position );
			_ResetCharaSize();
			Vector3				p		= _RevisionToCupCenter( GetPosition() ) + new Vector3 (0, 0.3f, 0);
			SetPosition ( p );
			PlayJumpMotionAsync ( path.points[0].position,
			                      DEFAULT_JUMP_SPEED,
								  1.5f );
			yield return null;
			
			cup.Leave (param);
			
			bool			tumble = ( Mathf.Abs( cup.velocity ) >= 120 );

			// A cup turning at 120 or more either way counts as fast; && binds before ||, so this
			// reads (tumble && Percent(70)) || Percent(20).
			if ( tumble && Util.Percent( 70 ) || Util.Percent( 20 ) )
			{
				RunAsyncAndBlockedResume(_Tumble());
				yield return null;
			}

			if ( !RequestingAbort() )
				{
				PlayAnimeAsync ( CharaAnime.GladMute, Random.Range ( 3, 5 ), false );
				yield return null;
				}
			
			if ( tumble == false || Util.Percent ( 10 ) )
				{
				MovePathAsync ( path, 0.7f );
				yield return null;
				}
			else
				{
				// くるくるして離れる
				foreach ( MovePath.Point p_ in path.points )
					{
					Vector3				to		= p_.position;
					while ( true )
						{
						Vector3		now		= GetPosition();
						Vector3		move	= to - now;
						float		len		= move.magnitude;
						// Each step moves at most 1 unit toward the point: with 3 units left, the
						// move is scaled by 1/3, and with 0.5 left it lands on the point. Each
						// step may be followed by a tumble.
						const float	velocity= 1.0f;
						if ( len < 0.01f )
							break;
						Vector3		next	= now + move * Mathf.Min ( 1.0f, velocity / len );
						GotoRunningLinerNoNormalize ( next, false );
						yield return null;
						if ( Util.Percent ( 30 ) )
							{
							RunAsyncAndBlockedResume(_Tumble());
							yield return null;
							}
						}
					}
				}
			}

		IEnumerator _Sit()
			{
			bool		handshake		= cup.HandshakeEnable;
			bool		judgedChangeAnime	= false;
			while ( RequestingAbort() == false && getoff == false )
				{
				Cup.CharaInfo		info;
				info = cup.GetCharaInfo( param );
				Vector3				position			= info.position;
				CharaAnime			nextAnime			= info.anime;
				CharaAnime			currentAnime		= animeManager.CurrentAnime;
				// Handshake is rolled once per stretch in which the seat asks for
				// SitSide_WithoutTail while the part works. A roll under handShakePersent2
				// switches to the handshake loop, which then persists because the current anime is
				// reused. Leaving the stretch clears judgedChangeAnime, so the next stretch rolls
				// again.
				if ( handshake && nextAnime == CharaAnime.SitSide_WithoutTail && decoparts.Working )
					{ // コーヒーカップの時は２ショットの時は、握手する
					if ( judgedChangeAnime == false )
						{
						if ( Random.Range ( 0, 100 ) < coffeecup.handShakePersent2 )
							currentAnime = CharaAnime.SitSide_ShakeHandWithoutTail;
						judgedChangeAnime = true;
						}
					if ( currentAnime == CharaAnime.SitSide_ShakeHandWithoutTail )
						nextAnime = CharaAnime.SitSide_ShakeHandWithoutTail;
					}
				else
					judgedChangeAnime = false;
				PlayLoop( nextAnime );
				SetPosition( position );
				SetLookDirection( cup.GetCupCenter() );
				animeManager.UpdateImage ();
				yield return null;
				}
			}

		Vector3 _GetExitPoint()
			{
			// Converts the position with InverseTransformPoint, picks the nearest exit point and
			// converts it back with TransformPoint.
			return TransformPoint ( Util.GetNearPoint ( InverseTransformPoint ( GetPosition() ), coffeecup.exitPoints ) );
			}

		Vector3 _GetPositionOnCup()
			{
			return cup.GetCharaInfo( param ).position;
			}

	}
