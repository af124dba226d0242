/*
 * Lets characters claim one of several entry spots and gives each its own move, jump, ready and
 * splash points for the pool routine. m_used tracks claims as one bit per spot; IsUsable sets it,
 * Finish clears it, and any position or turn change clears every claim. Taps restart the
 * particles, and PlayKumaAnime starts m_kumaAnime on request.
 */
using UnityEngine;

public class IcePolar : DecopartsManager {
	[SerializeField] private SequencialAnime m_anime;
	[SerializeField] private SequencialAnime m_kumaAnime;

	[SerializeField] private Vector3[] m_entryPoints;
	[SerializeField] private Vector3[] m_movePoints;
	[SerializeField] private Vector3[] m_jumpPoints;
	[SerializeField] private Vector3[] m_readyPoints;
	[SerializeField] private Vector3[] m_splashPoints;

	[SerializeField] private ParticleSystem[] m_particles;

	private int m_used;

	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 movePoint;
		public Vector3 jumpPoint;
		public Vector3 readyPoint;
		public Vector3 splashPoint;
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
		if(m_anime != null) {
			m_anime.Play(0,true);
		}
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
				// Restarts each particle system that is stopped or has been running for more than
				// 9 seconds.
				if((m_particles[i].isPlaying && m_particles[i].time > 9.0f) || !m_particles[i].isPlaying) {
					m_particles[i].Play();
				}
			}
		}
	}

	public void Finish(int index) {
		// Only clears the claim bit; index & 0x1f keeps the shift within 0 to 31.
		m_used &= ~(1 << (index & 0x1f));
	}

	public void PlayKumaAnime() {
		if(m_kumaAnime != null) {
			m_kumaAnime.Play(0,false);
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
					if(new Vector2((entryPoint - point).x, (entryPoint - point).y).sqrMagnitude > 0.3f) {
						continue;
					}
				}

			m_used |= bit;
			RoutineParam param = new RoutineParam();
			param.index = i;
			param.entryPoint = TransformPoint(m_entryPoints[i]);
			// Each point array is read at the entry index, so every one needs at least as many
			// elements as m_entryPoints.
			param.movePoint = TransformPoint(m_movePoints[i]);
			param.jumpPoint = TransformPoint(m_jumpPoints[i]);
			param.readyPoint = TransformPoint(m_readyPoints[i]);
			param.splashPoint = TransformPoint(m_splashPoints[i]);

			return CreateParam(CharacterState.Decoparts_BearPool, param);
		}
		return null;
	}
}
