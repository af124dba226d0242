/*
 * Draws a fishing line with a LineRenderer between two tracked transforms plus offsets, either as
 * a straight segment or as a sagging quadratic Bezier curve. Setup subscribes Sync to the
 * character's OnAfterExecuteRoutine event, so the line is rebuilt after each such routine, and
 * OnDestroy removes that handler. The Mode field picks the shape. Dangle2To1 animates from the
 * Dangle2 sag to the Dangle1 sag and then sets Mode to Dangle1 itself. The last computed endpoints
 * are cached, so length queries keep returning the previous positions after a transform becomes
 * null.
 */
using UnityEngine;


public class FishingLine : MonoBehaviour
{
	//-------------------------------------------------------enum
	public enum MODE
	{
		Dangle1,
		Dangle2,
		Dangle2To1,
		Tight,
	}
	//-------------------------------------------------------serialize
	[SerializeField] private float dangleParam = 0.3f;
	[SerializeField] private float dangle2Param = 0.3f;
	[SerializeField] private float dangleAnimeTimeParam = 0.1f;

	public MODE Mode = MODE.Tight;
	/// <summary>
	/// Mode seen by the previous Sync, used to detect entry into Dangle2To1 and restart its
	/// animation.
	/// </summary>
	private MODE beforeMode = MODE.Tight;
	//-------------------------------------------------------private
	private LineRenderer lineRenderer;
	private Transform beginTransform;
	private Transform endTransform;
	private Vector3 beginOffset = Vector3.zero;
	private Vector3 endOffset = Vector3.zero;
	private Character chara;

	private Vector3 beginPoint = Vector3.zero;
	private Vector3 endPoint = Vector3.zero;

	// アニメーショントランジション用変数
	private float animeTime = 0;
	private float animeTimeCount = 0;

	//-------------------------------------------------------private
	private LineRenderer _GetLineRenderer()
	{
		if(lineRenderer == null){
			lineRenderer = GetComponent<LineRenderer>();
		}
		return lineRenderer;
	}
	//-------------------------------------------------------public
	public void SetBeginPoint(Transform beginTransform, Vector3 beginOffset)
	{
		this.beginTransform = beginTransform;
		this.beginOffset = beginOffset;
	}
	public void SetEndPoint(Transform endTransform, Vector3 endOffset)
	{
		this.endTransform = endTransform;
		this.endOffset = endOffset;
	}
	public void Setup(Character chara)
	{
		this.chara = chara;
		// Removing before adding keeps a repeated Setup from subscribing Sync twice.
		chara.OnAfterExecuteRoutine -= Sync;
		chara.OnAfterExecuteRoutine += Sync;
		SetActive(true);
	}
	void OnDestroy()
	{
		if(chara != null){
			chara.OnAfterExecuteRoutine -= Sync;
		}
	}
	public void SetActive(bool active)
	{
		_GetLineRenderer().enabled = active;	
	}
	public float GetLength()
	{
		return (_GetBeginPoint() - _GetEndPoint()).magnitude;
	}
	public float GetLength2D()
	{
		// Converting to Vector2 drops z, so this is the distance in the x-y plane only.
		Vector2 begin = _GetBeginPoint();
		Vector2 end = _GetEndPoint();
		return (end - begin).magnitude;
	}
	private Vector3 _GetBeginPoint()
	{
		if(beginTransform != null){
			beginPoint = beginTransform.position + beginOffset;
		}
		return beginPoint;
	}
	private Vector3 _GetEndPoint()
	{
		if(endTransform != null)
		{
			endPoint = endTransform.position + endOffset;
		}
		return endPoint;
	}
	private void Sync()
	{
		// Nothing is drawn until both ends are set and the renderer has been enabled through
		// SetActive.
		if(beginTransform == null || endTransform == null){ return; }
		LineRenderer _lineRenderer = _GetLineRenderer();
		if(!_lineRenderer.enabled){ return; }
		
		Transform _transform = transform;
		
		Vector3 _beginPoint = _GetBeginPoint();
		Vector3 _endPoint = _GetEndPoint();
		
		switch(Mode){
		case MODE.Tight:
			_lineRenderer.SetVertexCount(2);
			_lineRenderer.SetPosition(0, _beginPoint);
			_lineRenderer.SetPosition(1, _endPoint);
			break;
		case MODE.Dangle2To1:
		case MODE.Dangle1:
		case MODE.Dangle2:
			Vector3 _beginTangent = _beginPoint;
			Vector3 _centerPoint = (_beginPoint + _endPoint) * 0.5f;
			float _baseDangleRate = 0;
			float _dangleRate = dangleParam;
			float _dangle2Rate = dangle2Param;
			MODE _localMode = Mode;
			float _animeRate = 0;

			// ルアー側の角度移行のアニメーション作成
			if(Mode == MODE.Dangle2To1)
			{
				// ルアー側の角度が鋭角から直線に移行するとき
				if(beforeMode != MODE.Dangle2To1)
				{
					animeTimeCount = 0;
					// Transition time is the line's length times dangleAnimeTimeParam, so a 5-unit
					// line with the default 0.1 takes 0.5 seconds.
					animeTime = (_endPoint - _beginPoint).magnitude * dangleAnimeTimeParam;
				}

				animeTimeCount += Time.deltaTime;
				_animeRate = Mathf.Clamp01(animeTimeCount / animeTime);

				// 第二フェーズまでは_dangle2Rateを0.3 -> 1.0に
				if(_animeRate < 0.5f)
				{
					_dangle2Rate = Mathf.Lerp(_dangle2Rate, 1.0f, _animeRate * 2);
					_localMode = MODE.Dangle2;
				}
				else
				{
					_dangleRate = Mathf.Lerp(1.0f, _dangleRate, (_animeRate - 0.5f) * 2);
					_localMode = MODE.Dangle1;
				}

				// After this switch, the next Sync takes the plain Dangle1 path.
				if(_animeRate >= 1.0f)
				{
					Mode = MODE.Dangle1;
				}
			}
	
			// Dangle1 starts the control point at the begin point's x with the end point's height,
			// and Dangle2 starts it at the end point's x with the begin point's height. The rate
			// then pulls it toward the chord midpoint.
			if(_localMode == MODE.Dangle1)
			{
				_beginTangent.y = _endPoint.y;
				_baseDangleRate = _dangleRate;
			}
			else if(_localMode == MODE.Dangle2)
			{
				_beginTangent.x = _endPoint.x;
				_baseDangleRate = _dangle2Rate;
			}
			
			// A rate of 1 puts the control point on the midpoint, giving a straight curve; a rate
			// of 0 keeps the corner point, giving the deepest bend.
			_beginTangent = Vector3.Lerp(_beginTangent, _centerPoint, _baseDangleRate);
			// Bezierを求める
			Bezier2 _bezier = new Bezier2(_beginPoint, _beginTangent, _endPoint);
			
			// 描画
			float _interval = 1f / _bezier.GetLength();
			float _t = 0;
			
			// About one vertex per world unit. A curve 4.5 long gives an interval of 0.222 and
			// ceil(4.5) = 5, so there are 6 vertices; t overshoots to 1.11 on the last step and is
			// clamped to 1.
			int _vertics = Mathf.CeilToInt(1 / _interval);
			_lineRenderer.SetVertexCount(_vertics+1);
			for(int i=0; i<=_vertics; i++){
				Vector3 _point = _bezier.GetPointAtTime(Mathf.Clamp01(_t));
				_lineRenderer.SetPosition(i, _point);
				_t += _interval;
			}
			break;
		}
		// Recorded after a possible switch to Dangle1, so re-entering Dangle2To1 later restarts
		// the animation.
		beforeMode = Mode;
	}
}
