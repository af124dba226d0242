using UnityEngine;

/// <summary>
/// A cubic Bezier curve through a begin point, two control points and an end point.
/// </summary>
public class Bezier3
{
	private const int LENGTH_DIVISION = 20;

	private Vector3 m_Begin;
	private Vector3 m_Control1;
	private Vector3 m_Control2;
	private Vector3 m_End;

	public Bezier3(Vector3 begin, Vector3 control1, Vector3 control2, Vector3 end)
	{
		m_Begin = begin;
		m_Control1 = control1;
		m_Control2 = control2;
		m_End = end;
	}

	/// <summary>
	/// The point at t, 0 being the begin point and 1 the end point.
	/// </summary>
	public Vector3 GetPointAtTime(float t)
	{
		float u = 1f - t;
		return (u * u * u) * m_Begin + (3f * u * u * t) * m_Control1 + (3f * u * t * t) * m_Control2 + (t * t * t) * m_End;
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
