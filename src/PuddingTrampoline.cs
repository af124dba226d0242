/*
 * Lets one character at a time use the trampoline. IsUsable accepts the first character within
 * ENTRY_DISTANCE_LIMIT_SQR of any entry point and sets use. From then on every busy query reports
 * true until Finish clears it. The handed-off parameters carry the raw entry point array and the
 * jump position.
 */
using UnityEngine;

public class PuddingTrampoline : DecopartsManager {
	[SerializeField]
	public float param1;
	[SerializeField]
	public float param2;
	[SerializeField]
	public float param3;
	[SerializeField]
	public float param4;
	[SerializeField]
	public float param5;
	[SerializeField]
	public float param6;

	[SerializeField]
	public GameObject childObject;
	bool use;
	/// <summary>
	/// Reported by IsPlayingAnimation. This class only ever clears it, in Finish.
	/// </summary>
	public bool Jumping;

	[SerializeField]
	Vector3[] entryPoint = new Vector3[]{ new Vector3(1.0f, 0.5f, 0.5f),new Vector3(1.0f, -0.5f,-0.5f),new Vector3(-1.0f, 0.5f, 0.5f),new Vector3(-1.0f,-0.5f,-0.5f) };
	[SerializeField]
	Vector3 jumpPosition = new Vector3(0,2.0f, -0.1f);

	public class RoutineParam {
		public Vector3[] entryPoint;
		public Vector3 jumpPosition;
	}

	/******************************************************/
	// 終了
	/******************************************************/
	public void Finish()
	{
		use = false;
		Jumping = false;
	}

	// エントリーポイント情報
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(entryPoint);
	}

	public override bool IsBusy() {
		return use;
	}

	public override bool IsAllBusy() {
		return use;
	}

	/// <summary>
	/// The index is ignored, so one user blocks every entry point.
	/// </summary>
	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return IsAllBusy();
	}

	/******************************************************/
	// 初期化
	/******************************************************/
	protected override void Awake() {
		base.Awake();

		use = false;
	}

	public override void TapAction() {
			// Plays the default clip of the child's Animation component. The base TapAction is not
			// called.
			childObject.GetComponent<Animation>().Play();
	}

	public override bool IsPlayingAnimation() {
		return Jumping;
	}
	/******************************************************/
	// 使用可能かどうか
	/******************************************************/
	protected override Param IsUsable(Character chara) {
		if( use ) {
			return null;
		}

		Vector3 characterLocalPosition = chara.transform.localPosition - transform.localPosition;

		foreach (var point in entryPoint)
		{
			// Full 3D squared distance against the points as stored, without turn correction.
			float sqrMagnitude = (point - characterLocalPosition).sqrMagnitude;
			if (sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// Set at the first point in range, so later characters get null from the check above
			// until Finish runs.
			use = true;

			var parameter = new RoutineParam();
			parameter.entryPoint = entryPoint;
			parameter.jumpPosition = jumpPosition;
	
			return CreateParam(CharacterState.Decoparts_PuddingTrampoline, parameter);
		}

		return null;
	}
}
