using UnityEngine;

/// <summary>
/// A quadratic Bezier curve through a begin point, a control point and an end point.
/// </summary>
public class Bezier2
{
	private const int LENGTH_DIVISION = 20;

	private Vector3 m_Begin;
	private Vector3 m_Control;
	private Vector3 m_End;

	public Bezier2(Vector3 begin, Vector3 control, Vector3 end)
	{
		m_Begin = begin;
		m_Control = control;
		m_End = end;
	}

	/// <summary>
	/// The point at t, 0 being the begin point and 1 the end point.
	/// </summary>
	public Vector3 GetPointAtTime(float t)
	{
		float u = 1f - t;
		return (u * u) * m_Begin + (2f * u * t) * m_Control + (t * t) * m_End;
	}

	/// <summary>
	/// The length of the curve, summed over short straight pieces.
	/// </summary>
	public float GetLength()
	{
		float length = 0f;
		Vector3 before = m_Begin;
		for (int i = 1; i <= LENGTH_DIVISION; i++)
		{
			Vector3 point = GetPointAtTime((float)i / LENGTH_DIVISION);
			length += (point - before).magnitude;
			before = point;
		}
		return length;
	}
}
