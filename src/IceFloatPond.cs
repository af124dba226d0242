/*
 * Lets characters claim one of several entry spots on a pond and hands each a route made of a
 * shared start point, jump points and end point. m_used holds one bit per claimed spot: IsUsable
 * sets it, Finish clears it, and position or turn changes clear every claim. ReqFloatIce bobs one
 * floating ice piece briefly, and taps restart the particle effects.
 */
using UnityEngine;

using System.Collections;
public class IceFloatPond : DecopartsManager {
	[SerializeField] private Vector3[] m_entryPoints;
	[SerializeField] private Vector3 m_startPos;
	[SerializeField] private Vector3[] m_jumpPoints;
	[SerializeField] private Vector3 m_endPos;

	[SerializeField] private Transform[] m_floatIce;
	[SerializeField] private ParticleSystem[] m_particles;

	private int m_used;

	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 startPos;
		public Vector3[] jumpPoints;
		public Vector3 endPoint;
		public int index;
	}

	void Clear() {
		m_used = 0;
	}

	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(m_entryPoints);
	}

	protected override void Awake() {
		base.Awake();
		Clear();
	}

	protected override void OnChangePosition() {
		Clear();
	}
	protected override void OnChangeTurn() {
		Clear();
	}

	public override void TapAction() {
		base.TapAction();
		if(m_particles != null) {
			for(int i = 0;i < m_particles.Length;i++) {
				// A particle system restarts when it is stopped or has been playing for more than
				// 9 seconds.
				if((m_particles[i].isPlaying && m_particles[i].time > 9.0f) || !m_particles[i].isPlaying) {
					m_particles[i].Play();
				}
			}
		}
	}

	public void Finish(int index) {
		// index & 0x1f keeps the shift within 0 to 31; once no spot is claimed, the given ice
		// piece goes back to its rest height of zero.
		m_used &= ~(1 << (index & 0x1f));
		if(m_used == 0 && index < m_floatIce.Length) {
			m_floatIce[index].localPosition = new Vector3(0.0f, 0.0f, m_floatIce[index].localPosition.z);
		}
	}

	public void ReqFloatIce(int index) {
		if(index >= m_floatIce.Length) {
			return;
		}
		StartCoroutine(OnFloatIce(index));
	}

	IEnumerator OnFloatIce(int index) {
		if(index >= m_floatIce.Length) {
			yield break;
		}

		var timer = 0.5f;
		while(timer > 0.0f) {
			// Two full sine cycles over half a second with amplitude 0.05; e.g. timer 0.4375 gives
			// sin(3.5π) = -1, lifting the ice to y 0.05.
			var rot = Mathf.Sin((timer / 0.5f) * (Mathf.PI * 4.0f));
			m_floatIce[index].localPosition = new Vector3(0.0f, rot * -0.05f, m_floatIce[index].localPosition.z);
			timer -= Time.deltaTime;
			yield return 0;
		}
	}

	//GetEntryPoints()で取得した地点をキャラクタが歩いてここに近づいたときに多分呼ばれるイメージ
	protected override Param IsUsable(Character chara) {
		Vector3 point = chara.transform.localPosition - this.transform.localPosition;
		for(int i = 0;i < m_entryPoints.Length;i++) {
			int index = i;
			Vector3 entryPoint = RevisionTurn(m_entryPoints[index]);
			int bit = 1 << index;
			if((bit & m_used)!=0) {
				continue;
			}
				{
					// A squared XY distance of 0.3 or less, about 0.55 units, counts as arriving.
					if(new Vector2((entryPoint - point).x, (entryPoint - point).y).sqrMagnitude > 0.3f) {
						continue;
					}
				}

			m_used |= bit;
			RoutineParam param = new RoutineParam();
			param.index = i;
			param.entryPoint = TransformPoint(m_entryPoints[i]);
			param.jumpPoints = TransformPoint(m_jumpPoints);
			param.startPos = TransformPoint(m_startPos);
			param.endPoint = TransformPoint(m_endPos);

			return CreateParam(CharacterState.Decoparts_IceFloatPond, param);
		}
		return null;
	}
}
