using UnityEngine;

/// <summary>
/// The mini train: its cars (Train, grandchild objects) run round the track's centre, each drawn
/// by the picture of its angle. No cat rides it; it runs while the piece stands still.
/// </summary>
public class TrainMini : DecopartsManager
{
	/// <summary>The pictures of a car seen from one angle (defs sorted by angle).</summary>
	[System.Serializable]
	public class ImageDef
	{
		public float angle;
		public string[] imageName;
		public Vector3[] position;
		public bool turned;
		public Vector3 charaOffset;
		public CharaAnime charaAnime = CharaAnime.Sit2;
		public bool left;
		public bool front;
	}

	public class RoutineParam
	{
		public Train train;
		public int sitIndex;
		public float sitAngleOffset;
	}

	[SerializeField] public float[] trainVelocity = new float[] { 30f };
	[SerializeField] public int handShakePersent1 = 50;
	[SerializeField] public float trainMoveRadius = 1.5f;
	[SerializeField] public ImageDef[] defs = new ImageDef[0];
	[SerializeField] public Vector3 trainCenterOffset;
	[SerializeField] public Quaternion eyeRotate = Quaternion.identity;
	[SerializeField] public Vector3 charaSitOffset;
	[SerializeField] public Vector3 charaPositionScale = Vector3.one;
	[SerializeField] public Vector3 charaPositonOffset;
	[SerializeField] public Vector3 trainPositionScale = Vector3.one;
	[SerializeField] public Vector3 rotateCenter;
	[SerializeField] public Vector3 trainOffset;
	/// <summary>Running speed round the track, degrees a second.</summary>
	[SerializeField] private float rotateVelocity = 30f;

	private Train[] trains = new Train[0];
	private float angle;

	public override bool IsPlayingAnimation()
	{
		return objManager == null || objManager.IsFixed();
	}

	protected override void Awake()
	{
		base.Awake();
		trains = GetComponentsInChildren<Train>(true);
	}

	protected override void Update()
	{
		base.Update();
		if (IsPlayingAnimation())
		{
			angle = (angle + rotateVelocity * Time.deltaTime) % 360f;
		}
		foreach (Train train in trains)
		{
			train.UpdateTransform(angle);
		}
	}
}
