/*
 * Carries a character's position, rotation and optional facing direction. The constructors chain,
 * so each sets its own field after the shorter overloads, and the direction stays null unless one
 * is passed.
 */
using UnityEngine;

public class CharaTransform
{
	public Vector3 position = Vector3.zero;
	public float rotate;
	public Character.DIRECTION? direction;


	public CharaTransform() : base()
	{
	}

	public CharaTransform(Vector3 p) : this()
	{
		this.position = p;
	}

	public CharaTransform(Vector3 p, float r) : this(p)
	{
		this.rotate = r;
	}

	public CharaTransform(Vector3 p, float r, Character.DIRECTION d) : this(p, r)
	{
		this.direction = d;
	}

	public CharaTransform(Vector3 p, Character.DIRECTION d) : this(p)
	{
		this.direction = d;
	}
}
