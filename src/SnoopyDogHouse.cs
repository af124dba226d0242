/*
 * Manages a dog house that one character uses at a time, tracked by a single busy flag that every
 * busy query returns. IsUsable claims the house for the first entry point within reach. It returns
 * that index's entry and lay points after converting them with TransformPoint, and Finish clears
 * the flag.
 */
using UnityEngine;

public class SnoopyDogHouse : DecopartsManager
{
	[System.Serializable]
	public class Route
	{
		public Vector3 sitStartPoint;
		public int sitPointIndex;
	}

	[System.Serializable]
	public class RoutineParam
	{
		public Vector3 entryPoint;

		public Vector3 layStartPoint;   // 横になり始める
		public Vector3 layPoint;		// 横になる
		public Vector3 layEndPoint;		// 半分起き上がる

		public Vector3 layBackPoint;		// 犬小屋の裏側でじっとする
	}

	[SerializeField]
	public Vector3[] entryPoints;			// 入り口

	[SerializeField]
	public Vector3[] layStartPoints;   // 横になり始める
	[SerializeField]
	public Vector3[] layPoints;		// 横になる
	[SerializeField]
	public Vector3[] layEndPoints;		// 半分起き上がる
	
	public Vector3[] headLayPoints;		// 横になる
	public Vector3[] headLayBackPoints;		// アクセサリー揺らしながら戻る
	
	[SerializeField]
	private bool enableAdjustHeadAccessory;
	

	private bool busy = false;

	[SerializeField]
	public float sittingTime = 0.6f;
	[SerializeField]
	public float minLayTime = 20;
	[SerializeField]
	public float maxLayTime = 40;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy() {
		return busy;
	}

	public override bool IsAllBusy() {
		return IsBusy();
	}

	public override bool IsPlayingAnimation() {
		return IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return IsBusy();
	}
	
	public bool EnableAdjustHeadAccessoy {
		get { return enableAdjustHeadAccessory; }
	}

	protected override void Awake() {
		base.Awake();
	}

	public void Finish()
	{
		busy = false;
	}

	protected override Param IsUsable(Character chara)
	{
		// The character's offset is turned instead of the entry points, so the distance test runs
		// in the authoring space of entryPoints.
		var charaPos = RevisionTurn(chara.transform.localPosition - transform.localPosition);

		for(int i = 0; i < entryPoints.Length; i++)
		{
			var entryPoint = entryPoints[i];
			
			if((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR){
				continue;
			}
			
			// Once the house is claimed every entry point is skipped, so at most one routine runs
			// at a time.
			if(busy){
				continue;
			}

			busy = true;
			var p = new RoutineParam();
			p.entryPoint		= TransformPoint(entryPoint);

			// layStartPoints, layPoints and layEndPoints share index i with entryPoints and must
			// be at least as long.
			p.layStartPoint		= TransformPoint(layStartPoints[i]);
			p.layPoint			= TransformPoint(layPoints[i]);

			p.layEndPoint		= TransformPoint(layEndPoints[i]);

			return CreateParam(CharacterState.Decoparts_SnoopyDogHouse, p);
		}
		return null;
	}
	
}
