/*
 * Runs a tree prop that characters use through numbered entry points, with a bit per entry point
 * in used: IsUsable sets a bit when it hands out a route and Finish clears it. Every enabled tree
 * sits in a shared static list. GetRandomDecoHouse picks from that list, and CanStopBgm scans it
 * so the loop music starts only when no tree is playing and stops only when none still is. Taps
 * and a repeating timer play the ornament animations, bell and particles. Tips with an attached
 * character carry that character's rotation along with their swing.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class Xmas15HugeTree : DecopartsManager
{
	[System.Serializable]
	public class RoutineParam
	{
		public Xmas15Tips Tips;
		public ActionType CType;
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 actionPoint;
		public Vector3 endPoint;
		public int index;
		public int useFlag;
	}
	
	public enum ActionType
	{
		SIT_NORMAL			= 0,
		SIT_ADDTIPS			= 1,
		SING				= 2,
	}

	public enum HugeTreeTipsType
	{
		PRESENT				= 0,
		BOOT				= 1,
	};
	
	public enum AnimeType
	{
		ROTATE				= 0,
		SCALE				= 1,
	};

	private static List<Xmas15HugeTree> Xmas15HugeTrees = new List<Xmas15HugeTree>();
	
	/// <summary>
	/// Bit i is set while entry point i is held by a character; zero means the tree is idle.
	/// </summary>
	private int used;
	
	[System.Serializable]
	public class Xmas15Tips
	{
		public Transform[] Tr;
		public Vector3 Position;
		public HugeTreeTipsType PType;
		public AnimeType AType;
		
		public string RotateAnimeName = "XMAS2015HUGETREE_MiniTipsRot";
		public string ScaleAnimeName = "XMAS2015HUGETREE_MiniTipsScale";
		
		public Character Actor;
		
		public float RotateZ;
		public float MoveRotateZ;
		public float MoveEndTime = 0.4f;
		public float RotatePercent = 0.98f;
		
		public bool IgnoreRotate;

		public bool IsTangle
		{
			get { return Actor != null; }
		}

		public void TargetRotateClear()
		{
			for (int ii = 0; ii < Tr.Length; ++ii)
			{
				Tr[ii].transform.rotation = Quaternion.Euler(0,0,0);
			}
		}

		/// <summary>
		/// Coroutine that, for pTime seconds, sets the attached actor's rotation each frame to a
		/// blend of a fixed tilt and the swinging transform, weighted by RotatePercent (0.98 leaves
		/// it almost entirely following pTr). Afterwards it eases toward the resting tilt RotateZ
		/// over MoveEndTime, or snaps there when RotateZ is zero. pTurn mirrors both tilts for a
		/// turned tree.
		/// </summary>
		public IEnumerator Move(Transform pTr, float pTime, bool pTurn)
		{
			float t = 0.0f;
			Quaternion que = Quaternion.Euler(new Vector3(0, 0, (pTurn ? -MoveRotateZ : MoveRotateZ)));
			Quaternion endQue = Quaternion.Euler(new Vector3(0, 0, (pTurn ? -RotateZ : RotateZ)));

			while (t < pTime)
			{
				t+=Time.deltaTime;
				
				if (IsTangle)
					Actor.transform.rotation = Quaternion.Lerp(que, pTr.rotation, RotatePercent);
				
				yield return null;
			}
			
			if (RotateZ != 0f)
			{
				for (float _t = 0.0f; _t < MoveEndTime; _t+=Time.deltaTime)
				{
					if (IsTangle)
						Actor.transform.rotation = Quaternion.Lerp(Actor.transform.rotation, endQue, _t/(float)MoveEndTime);
					
					yield return null;
				}
			}
			else
			{
				if (IsTangle)
					Actor.transform.rotation = endQue;
			}
			yield return null;
		}
	}
	
	public Vector3 SitdownOffset = new Vector3(0.0f, 0.0f, 0.0f);
	public Vector3 BaseOffset = new Vector3(0.0f, 0.0f, 0.012f);
	
	public float waitTimeOnTop = 0.5f;
	public float minPlayTime = 10.0f;
	public float maxPlayTime = 20.0f;
	public float SitTime = 0.4f;
	public float RotateTime = 10.0f;
	[SerializeField] float m_SwingTime = 1.4f;
	[SerializeField] float m_Speed = 0.6f;
	[SerializeField] float m_AnimationTime = 20.0f;

	public CharacterState changeState = CharacterState.Decoparts_Xmas15HugeTree;
	
	public bool Playing { get; set; }
	
	[SerializeField] List<RoutineParam> m_HasRoute;
	[SerializeField] Vector3[] m_EntryPoints;
	[SerializeField] Vector3[] m_MiddlePoints;
	[SerializeField] Vector3[] m_ActionPoints;
	[SerializeField] Vector3[] m_EndPoints;
	[SerializeField] ActionType[] m_ActionTypes;
	[SerializeField] Xmas15Tips[] m_Tips;
	
	[SerializeField] SoundManager.SE m_BellSE;
	
	[SerializeField] Animation m_DecoAnimation;
	
	[SerializeField] bool simultaneousUse;

	public List<RoutineParam> HasRoute { get { return m_HasRoute; } }
	
	[SerializeField] Animation []tapAnimations;
	[SerializeField] ParticleEmitter []tapParticleLists;
	[SerializeField] ParticleEmitter []effectLists;
	
	[SerializeField] float m_IntervalTimer;
	
	[SerializeField] bool enableBaseRoute;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints);
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy()
	{
		// Without simultaneousUse one user fills the tree; with it every entry bit must be set,
		// e.g. 3 entry points need used == (1 << 3) - 1 == 7.
		return !simultaneousUse && used != 0 || simultaneousUse && (used == (1 << m_EntryPoints.Length) - 1);
	}

	public override bool IsPlayingAnimation()
	{
		return !simultaneousUse ? IsBusy() : IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// The per-entry bit is checked only with simultaneousUse; otherwise any user blocks every
		// entry point.
		return simultaneousUse ? ((1 << entryPointIndex & used) != 0) : (used != 0);
	}

	public void Finish(int pFlag, int pIndex)
	{
		// Clears only the caller's bit; passing !IsBusy() stops the music only once the last user
		// has finished.
		used &= ~pFlag;
		
		HugeTreeStopBGM((!IsBusy()));
	}
	
	void OnDestroy()
	{
		Xmas15HugeTrees.Remove(this);
	}

	void OnEnable()
	{
		Xmas15HugeTrees.Add(this);
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		used = 0;
		Playing = false;
		
		m_DecoAnimation = GetComponent<Animation>();
	}

	public void KillPlay()
	{
		if (m_Tips != null && m_Tips.Length > 0)
		{
			for (int i = 0; i < m_Tips.Length; ++i)
			{
				m_Tips[i].Actor = null;
				
				foreach (var item in m_Tips[i].Tr)
					item.rotation = Quaternion.Euler(0,0,0);
			}
		}
		
		Playing = false;
		ParticleReset();
		HugeTreeStopBGM (true);
	}
	
	/// <summary>
	/// Returns a random placed tree that still has room, or null when none qualifies.
	/// </summary>
	public static Xmas15HugeTree GetRandomDecoHouse()
	{
		if (Xmas15HugeTrees.Count == 0)
		{
			return null;
		}
		
		Xmas15HugeTree[] arr = Xmas15HugeTrees.Where(tree => tree != null && tree.objManager != null &&
		                                             	tree.objManager.IsFixed() && !tree.IsAllBusy()).ToArray();
		
		
		if (arr.Length > 0)
		{
			return arr[Random.Range(0, arr.Length)];
		}
		else
		{
			return null;
		}
	}
	
	public void DecoMove()
	{
		_TapHandler(false);
		_FindTipsHandler();
	}
	
	/// <summary>
	/// The interval timer runs only while the tree is not playing; once it passes m_AnimationTime
	/// it resets and plays the ornament motion without the bell.
	/// </summary>
	void FixedUpdate()
	{
		if (Playing)
		{
			return;
		}
		
		m_IntervalTimer += Time.deltaTime;
		
		if (m_IntervalTimer > m_AnimationTime)
		{
			m_IntervalTimer = 0;
			DecoMove();
		}
	}
	
	public override void TapAction()
	{
		base.TapAction();
		
		_TapHandler(true);
		_FindTipsHandler();
		_TapParticle();
		_DecoTapHandler();
	}
	
	/// <summary>
	/// Starts only animations that are idle, and rings the bell once for each one it starts when
	/// pSound is set, so a tap during playback adds no sound.
	/// </summary>
	private void _TapHandler(bool pSound)
	{
		if (tapAnimations != null && tapAnimations.Length > 0)
		{
			for(int i = 0; i < tapAnimations.Length; ++i)
			{
				if (!tapAnimations[i].isPlaying)
				{
					tapAnimations[i].Play();
					if (pSound)
					{
						_PlayBell();
					}
				}
			}
		}
	}
	
	private void _FindTipsHandler()
	{
		if (m_Tips != null && m_Tips.Length > 0)
		{
			for (int i = 0; i < m_Tips.Length; ++i)
			{
				if (m_Tips[i].AType == AnimeType.ROTATE)
				{
					string animName = (m_Tips[i].PType == HugeTreeTipsType.BOOT) ?
						m_Tips[i].RotateAnimeName + "Boot" :
							m_Tips[i].RotateAnimeName;
					foreach (Transform item in m_Tips[i].Tr)
					{
						Animation anim = item.GetComponent<Animation>();
						
						if (anim == null || anim.isPlaying)
							continue;
						
						anim.Play(animName);
						// The actor coroutine lasts as long as the Animation's default clip and
						// starts only for tips with an attached character.
						if (m_Tips[i].IsTangle == true)
							StartCoroutine(m_Tips[i].Move(item, anim.clip.length, IsTurned()));
					}
				}
				else if (m_Tips[i].AType == AnimeType.SCALE)
				{
					foreach (Transform item in m_Tips[i].Tr)
					{
						Animation anim = item.GetComponent<Animation>();
						
						if (anim == null || anim.isPlaying)
							continue;
					}
				}
			}
		}
	}
	
	private void _TapParticle()
	{
		if (tapParticleLists != null && tapParticleLists.Length > 0)
		{
			int index = UnityEngine.Random.Range(0, tapParticleLists.Length);
			ParticleEmitter emitter = tapParticleLists[index];
			
			if (emitter.emit == false)
			{
				emitter.emit = true;
				// Random.Range with ints excludes the upper bound, so emission stops after 1 to 3
				// seconds; an emitter already emitting is left alone.
				StartCoroutine(ParticleWait(emitter, (UnityEngine.Random.Range(1, 4))));
			}
		}
	}
	
	private void _DecoTapHandler()
	{
		m_DecoAnimation.enabled = !IsBusy() ? true : false;
	}
	
	private System.Collections.IEnumerator ParticleWait(ParticleEmitter particle, float time)
	{
		yield return new WaitForSeconds(time);
		
		particle.emit = false;
	}
	
	public void ParticleReset()
	{
		if (tapParticleLists != null && tapParticleLists.Length > 0)
		{
			foreach(ParticleEmitter effect in tapParticleLists)
			{
				effect.emit = false;
			}
		}
		
		if (effectLists != null && effectLists.Length > 0)
		{
			foreach(ParticleEmitter effect in effectLists)
			{
				effect.emit = false;
			}
		}
	}
	
	public void CreateEffect()
	{
		if (effectLists != null && effectLists.Length > 0)
		{
			int index = UnityEngine.Random.Range(0, effectLists.Length);
			ParticleEmitter emitter = effectLists[index];
			
			if (emitter.emit == false)
			{
				emitter.emit = true;
				StartCoroutine(ParticleWait(emitter, (UnityEngine.Random.Range(1, 4))));
			}
		}
		
		DecoMove();
	}
	
	private void _PlayBell()
	{
		SoundManager.GetInstance().StopSE(m_BellSE);
		SoundManager.GetInstance().Play(m_BellSE, -1);
	}
	
	public void HugeTreePlayBGM()
	{
		if (Playing == false)
		{
			// Checked before this tree's Playing is set, so only a tree that starts while no other
			// tree is playing starts the loop and fades out the current BGM.
			if (CanStopBgm() == true)
			{
				SoundManager.GetInstance().PlayLoop(base.bgm, SoundManager.ObjectManagerToSubIndex(base.GetComponent<ObjectManager>()));
				SoundManager.GetInstance().FadeoutBGM(1.0f,null);
			}
			
			Playing = true;
		}
	}
	
	private bool CanStopBgm()
	{
		int cnt =  Xmas15HugeTrees.Where(arg => arg.Playing == true).Count();

		return (cnt == 0);
	}
	
	public void HugeTreeStopBGM(bool busy)
	{
		if (busy)
		{
			// Cleared before CanStopBgm so this tree does not count itself as still playing.
			Playing = false;
			
			AudioSource[] audioSources = SoundManager.GetInstance().GetComponentsInChildren<AudioSource>();
			
			foreach (AudioSource aud in audioSources)
			{
				if (aud.name == "SE(Clone)_" + GetComponent<ObjectManager>().m_Coord)
				{
					Destroy(aud.gameObject);
				}
			}
			
			if (CanStopBgm() == true)
			{
				SoundManager.GetInstance().StopSE(base.bgm);
				
				if (SoundManager.GetInstance().getCurrentBGM() == null)
				{
					SoundManager.GetInstance().FadeinBGM(1.0f, SoundManager.GetMainBGM(),null);
				}
			}
		}
	}
	
	public float GetPlayTime()
	{
		return UnityEngine.Random.Range(minPlayTime, maxPlayTime);
	}
	
	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy ()) {
			return null;
		}
		Vector3 vec = chara.transform.localPosition - transform.localPosition;
		
		// Entry points are tried in order, skipping taken ones and ones too far from the
		// character; the first that passes is claimed. m_MiddlePoints, m_ActionPoints,
		// m_EndPoints, m_ActionTypes and m_Tips are read at the same index, so each must be at
		// least as long as m_EntryPoints.
		for (int i = 0; i < m_EntryPoints.Length; ++i) {
			Vector3 entryPoint = RevisionTurn(m_EntryPoints [i]);
			int use = 1 << i;

			if ((use & used) != 0) {
				continue;
			}
			//チェックしているキャラとのDistance計算
			if ((entryPoint - vec).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			used |= use;
			RoutineParam param = new RoutineParam ();
			
			param.entryPoint = RevisionTurn(m_EntryPoints [i]);
			param.middlePoint = RevisionTurn (m_MiddlePoints [i]);
			param.actionPoint = RevisionTurn (m_ActionPoints [i]);
			param.endPoint = RevisionTurn (m_EndPoints [i]);
			
			param.CType = m_ActionTypes [i];
			param.useFlag = use;
			param.index = i;
			
			// Only SIT_ADDTIPS routes carry a tip; other action types leave Tips null.
			if (param.CType == ActionType.SIT_ADDTIPS && m_Tips [i] != null) {
				param.Tips = m_Tips [i];
			}
			
			return CreateParam (this.changeState, param);
		}
		return null;
	}
}
