/*
 * Runs a decoration with several entry spots that characters claim one at a time, plus a row of
 * objects that sway side to side. IsUsable claims a free spot by setting its bit in used, records
 * the character and hands back a RoutineParam; Finish frees the bit and drops the character.
 * ReqShake turns the sway on or off, and ApplyLock blocks new claims for a while. Update runs the
 * lock countdown and the sway each frame. Clear resets the sway on wake, on position or turn
 * changes, and on every frame where objManager.IsFixed() is false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IceCreamTower : DecopartsManager {
	/// <summary>
	/// Ceiling for each object's acc; power moves at acc / accMax per second, so a fully built-up
	/// swing changes power by one unit per second.
	/// </summary>
	const float accMax = 5.0f;

	public enum ActionType {
		BRIDGE1,
		NUM
	}
	public class RoutineParam {
		public ActionType	actionType;
		public Vector3		entryPoint;
		public Vector3		actionPoint;
		public int			index;
		public int			useFlag;
		public RouteParam	routeParam;
	}
	[Serializable]
	public class RouteParam {
		public ActionType	type;
		public Vector3[]	path;
	}

	public Vector3[] entryPoints;
	public RouteParam[]	routeParam;
	public GameObject[] iceCreamObj;
	public GameObject iceCreamBaseObj;
	public float[]	AngleHosei;
	public float powerMax = 1.0f;
	public float powerAngle = 5.0f;
	public float powerAngleHosei = 1.0f;

	/// <summary>
	/// Bit mask of claimed entry spots, where bit i set means entryPoints[i] is taken.
	/// </summary>
	int used;
	private float m_WaitTime;
	private float m_WaitTimeMax;
	/// <summary>
	/// With flag false the claimed spots survive, so ReqShake can restart the sway without freeing
	/// spots; the character list, lock and sway state are still reset.
	/// </summary>
	void Clear( bool flag=true ) {
		if( flag ) {
			this.used = 0;
		}
		this.m_LockTime = 0.0f;
		this.m_WaitTime = 0.0f;
		this.m_WaitTimeMax = 0.0f;
		this.m_ShakeFlag = false;
		this.m_ShakeParam = new ShakeParam[ this.iceCreamObj.Length ];
		// Positions are restored before the next loop reads each rest height from localPosition.y,
		// so m_ShakePos must already be filled, as Awake does.
		for( int i = 0; i < this.iceCreamObj.Length; ++i ){
			this.iceCreamObj[ i ].transform.localPosition = this.m_ShakePos[ i ];
			this.iceCreamObj[ i ].transform.localRotation = Quaternion.identity;
		}
		for( int i = 0; i < this.m_ShakeParam.Length; ++i ) {
			this.m_ShakeParam[ i ] = new ShakeParam();
			this.m_ShakeParam[ i ].shakeObj = this.iceCreamObj[ i ];
			// Staggers the start: object i waits i * powerMax seconds, e.g. with powerMax 1 the
			// third object starts after 2 seconds.
			this.m_ShakeParam[ i ].startTime = (float) i * this.powerMax;
			this.m_ShakeParam[ i ].power = 0.0f;
			this.m_ShakeParam[ i ].acc = 0.0f;
			this.m_ShakeParam[ i ].powerFlag = false;
			this.m_ShakeParam[ i ].height = this.m_ShakeParam[ i ].shakeObj.transform.localPosition.y;
		}
		m_CharaList.Clear();
	}
	/// <summary>
	/// Returns the first entry whose type matches, or null; IsUsable instead picks routeParam by
	/// entry index.
	/// </summary>
	public RouteParam GetRouteParam( ActionType type ) {
		for( int i = 0; i < this.routeParam.Length; ++i ) {
			if( this.routeParam[ i ].type == type ) {
				return this.routeParam[ i ];
			}
		}
		return null;
	}

	public override Vector3[] GetEntryPoints() {
		return RevisionTurn( this.entryPoints );
	}

	protected override void Awake() {
		base.Awake();
		this.m_ShakePos = new Vector3[ this.iceCreamObj.Length ];
		for( int i = 0; i < this.m_ShakePos.Length; ++i ) {
			this.m_ShakePos[ i ] = this.iceCreamObj[ i ].transform.localPosition;
		}
		Clear();
	}

	protected override void OnChangePosition() {
		Clear();
	}
	protected override void OnChangeTurn() {
		Clear();
	}
	public void Finish( int useFlag, Character chara, int index ) {
		this.used &= ~useFlag;
		if( m_CharaList.Contains( chara ) ) {
			m_CharaList.Remove( chara );
		}
	}
	//GetEntryPoints()で取得した地点をキャラクタが歩いてここに近づいたときに多分呼ばれるイメージ
	protected override Param IsUsable( Character chara ) {
		//事前リクエストのロック
		if( m_LockTime > 0.0f ) {
			return null;
		}
		// Only the XY offset from the tower is compared; a spot counts as reached at a squared
		// distance of 1.3 or less, about 1.14 units.
		Vector3 point = chara.transform.localPosition - this.transform.localPosition;
		for( int i = 0; i < this.entryPoints.Length; i++ ) {
			int index = i;
			Vector3 entryPoint = RevisionTurn( this.entryPoints[index] );
			int bit = 1 << index;
			if( (bit & this.used)!=0 ) {
				continue;
			}

			Vector2 AC = new Vector2( (entryPoint - point).x, (entryPoint - point).y );
			if( AC.sqrMagnitude > 1.3f ) {
				continue;
			}

			// Setting the bit before returning stops a second character from taking this spot
			// until Finish clears it with param.useFlag.
			this.used |= bit;
			RoutineParam param = new RoutineParam();
			param.index = i;
			param.useFlag = bit;
			param.entryPoint = this.TransformPoint( this.entryPoints[ i ] );
			// routeParam is read by entry index, so it needs at least as many elements as
			// entryPoints.
			param.actionType = this.routeParam[ index ].type;
			param.routeParam = this.routeParam[ index ];

			if( !m_CharaList.Contains( chara ) ) {
				m_CharaList.Add( chara );
			}
			return CreateParam( CharacterState.Decoparts_IceCreamTower, param );
		}
		return null;
	}

	protected override void Update() {
		base.Update();
		// While not fixed, the sway resets every frame and nothing else runs, including the lock
		// countdown.
		if( this.objManager.IsFixed() == false ) {
			Clear();
			return;
		}
		if( m_LockTime > 0.0f ) {
			m_LockTime -= Time.deltaTime;
		}

		if( this.m_ShakeFlag ) {
			for( int i = 0; i < this.m_ShakeParam.Length; ++i ) {
				if( this.m_ShakeParam[ i ].startTime > 0.0f ) {
					this.m_ShakeParam[ i ].startTime -= Time.deltaTime;
					if( this.m_ShakeParam[ i ].startTime <= 0.0f ) {
						this.m_ShakeParam[ i ].startTime = 0.0f;
					}
					continue;
				}
				// acc grows by one per second up to accMax, so the swing speeds up over five
				// seconds; power runs to +powerMax, then back to -powerMax, flipping powerFlag at
				// each end.
				this.m_ShakeParam[ i ].acc += Time.deltaTime;
				if( this.m_ShakeParam[ i ].acc > accMax ) {
					this.m_ShakeParam[ i ].acc = accMax;
				}
				if( !this.m_ShakeParam[ i ].powerFlag ) {
					// With acc at 2.5, power gains 0.5 per second.
					this.m_ShakeParam[ i ].power += Time.deltaTime * ( this.m_ShakeParam[ i ].acc / accMax );
					if( this.m_ShakeParam[ i ].power >= this.powerMax ) {
						this.m_ShakeParam[ i ].power = this.powerMax;
						this.m_ShakeParam[ i ].powerFlag = true;
					}
				}
				else {
					this.m_ShakeParam[ i ].power -= Time.deltaTime * ( this.m_ShakeParam[ i ].acc / accMax );
					if( this.m_ShakeParam[ i ].power <= -this.powerMax ) {
						this.m_ShakeParam[ i ].power = -this.powerMax;
						this.m_ShakeParam[ i ].powerFlag = false;
					}
				}
				// AngleHosei is indexed like m_ShakeParam, so it needs one entry per iceCreamObj.
				UpdateIceCream( this.m_ShakeParam[ i ], AngleHosei[ i ] );
			}
		}
		else {
			for( int i = 0; i < this.m_ShakeParam.Length; ++i ) {
				// With the sway off, acc falls by one per second and power eases back toward zero
				// at acc / accMax, clamped so it stops at zero.
				this.m_ShakeParam[ i ].acc -= Time.deltaTime;
				if( this.m_ShakeParam[ i ].acc < 0.0f ) {
					this.m_ShakeParam[ i ].acc = 0.0f;
				}
				if( this.m_ShakeParam[ i ].power > 0.0f ) {
					this.m_ShakeParam[ i ].power -= Time.deltaTime * ( this.m_ShakeParam[ i ].acc / accMax );
					if( this.m_ShakeParam[ i ].power <= 0.0f ) {
						this.m_ShakeParam[ i ].power = 0.0f;
					}
				}
				else if( this.m_ShakeParam[ i ].power < 0.0f ) {
					this.m_ShakeParam[ i ].power += Time.deltaTime * ( this.m_ShakeParam[ i ].acc / accMax );
					if( this.m_ShakeParam[ i ].power >= 0.0f ) {
						this.m_ShakeParam[ i ].power = 0.0f;
					}
				}
				UpdateIceCream( this.m_ShakeParam[ i ], AngleHosei[ i ] );
			}
		}
	}
	void UpdateIceCream( ShakeParam param, float hosei ) {
		// Swings the rest point (0, height, 0) around Z by power / powerMax * powerAngle degrees;
		// with power at powerMax and powerAngle 5 that is 5 degrees.
		Vector3 pos = Quaternion.AngleAxis( param.power / this.powerMax * this.powerAngle, Vector3.forward ) * ( Vector3.up * param.height );
		pos.z = param.shakeObj.transform.localPosition.z;
		param.shakeObj.transform.localPosition = pos;
		// The object's own tilt is the same fraction scaled by hosei, so hosei 2 doubles its
		// rotation relative to the swing.
		param.shakeObj.transform.localRotation = Quaternion.AngleAxis( param.power / this.powerMax * ( this.powerAngle * hosei ), Vector3.forward );
	}

	private float m_LockTime;
	private bool m_ShakeFlag;
	public void ReqShake( bool act ) {
		if( act ) {
			Clear( false );
		}
		m_ShakeFlag = act;
	}
	public void ApplyLock() {
		// IsUsable refuses every character until Update has counted these two seconds down.
		m_LockTime = 2.0f;
	}
	private List<Character> m_CharaList = new List<Character>();
	private Vector3[] m_ShakePos;
	private ShakeParam[] m_ShakeParam;

	public class ShakeParam {
		public GameObject shakeObj;
		public float startTime;
		public float power;
		public bool powerFlag;
		public float height;
		public float acc;
	}
}
