/*
 * Describes a route as an array of points, each pairing a position with a movement type: walk, run
 * or jump.
 */
using UnityEngine;

public class MovePath
{
	public Point[] points;

	public enum Type
	{
		Walk,
		Running,
		Jump
	};

	public class Point
	{
		public Vector3 position;
		public Type type;

		public Point(Vector3 p, Type t)
		{
			this.position = p;
			this.type = t;
		}
	}
}
