/// <summary>
/// 水面振幅
/// </summary>
public class PondAmplitude : UnityEngine.MonoBehaviour {
	
	/// <summary>
	/// BaseTransform
	/// </summary>
	public UnityEngine.Transform BaseTransform
	{
		get
		{
			// Lazily cached so the property works even if read before Start.
			if(trans_==null)
			{
				trans_ = transform;
			}
			return trans_;
		}
	}

	
	#region フィールド変数
	/// <summary>
	/// フレームのカウント
	/// </summary>
	private int frameCnt;
	
	/// <summary>
	/// トランスフォーム
	/// </summary>
	private UnityEngine.Transform trans_;

	/// <summary>
	/// 基準位置
	/// </summary>
	private UnityEngine.Vector3 BasePosition;

	/// <summary>
	/// 制限をとるフレーム
	/// </summary>
	[UnityEngine.SerializeField] private int m_MaxFrameCount = 1000;

	/// <summary>
	/// 振幅の増幅幅
	/// </summary>
	public float AmplitudeDiff = 30f;
	
	/// <summary>
	/// 振幅の減衰幅
	/// </summary>
	public float AmplitudeDecrement = 30f;

	/// <summary>
	/// 振幅値
	/// </summary>
	public float amplitude = 0.04f;

	/// <summary>
	/// 振幅差分
	/// </summary>
	public float Diff{get;set;}
	#endregion
	
	void Start()
	{
		trans_ = transform;
		// Captured once; the bobbing is an offset from this position, so moving the object later
		// is overwritten.
		BasePosition = trans_.localPosition;
	}

	void FixedUpdate()
	{
		frameCnt++;
		// Wraps the counter so it never overflows; with defaults a wrap at 1000 keeps the 30-frame
		// cycle whole.
		if( m_MaxFrameCount <= frameCnt ){
			frameCnt = 0;
		}

		// 2fに1回
		if( ( frameCnt % 2 ) == 0 ){
			// 再生フレームからサイン値を算出
			var s	= UnityEngine.Mathf.Sin( 2f * UnityEngine.Mathf.PI * ( frameCnt % AmplitudeDiff ) / ( AmplitudeDecrement - 1f ) );

			Diff	= amplitude * s;
			// Only y moves, by at most amplitude either way, 0.04 with defaults.
			BaseTransform.localPosition = new UnityEngine.Vector3( BasePosition.x, BasePosition.y + Diff, BasePosition.z );
		}
	}
}
