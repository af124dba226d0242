/*
 * Poses a rocking reindeer's head and body sprites and its riders for a given rocking angle. On
 * Awake, which also runs in the editor, it finds the head and body children, resolves every
 * frame's sprite names to atlas indices once, and links to the RockingReindeer on its parent.
 * SetAngle then snaps the angle to the nearest rotateDefs entry, shows that entry's frame and
 * stores a rider position and rotation, which the parent hands out through GetCharaTransform.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class RockingReindeerManager : MonoBehaviour
{
	RockingReindeer	parent;

	Quaternion	eyeRotate;

	[Serializable]
	public class FrameDef
	{
		public string	headSpriteName;
		public string	bodySpriteName;

		/// <summary>
		/// Filled in by _Initialize from the sprite names rather than serialized.
		/// </summary>
		[NonSerialized] public int	headSpriteIndex;
		[NonSerialized] public int	bodySpriteIndex;
	}

	[SerializeField] Vector3[]	charaPositions;
	[SerializeField] float[]	charaRotations;
	[SerializeField] Vector3	headAnchor;
	[SerializeField] Vector3	bodyAnchor;

	public exSprite	head;
	public exSprite	body;

	[SerializeField] Vector3[]	charaAnchor;
	[SerializeField] float[]	charaPositoinZ;

	CharaTransform[]	charaTransforms;

	Vector3	saddlePosition;
	Quaternion	rotate;

	[SerializeField] public Vector3[] standOffset;
	[SerializeField] public Vector3[] sitOffset;

	[SerializeField] float charaRotateCofficient;

	public FrameDef[] frames;

	[Serializable]
	public class RotateDef
	{
		public float	angle;
		public int		frameIndex;
	}

	public RotateDef[] rotateDefs;

	void _Initialize()
	{
		// Fixed view rotation: 30 degrees about X applied after -45 degrees about Y.
		eyeRotate = Quaternion.Euler( 30, 0, 0 ) * Quaternion.Euler( 0, -45, 0 );

		var t	= transform;

		head	= t.FindChild("head").GetComponent<exSprite>();
		body	= t.FindChild("body").GetComponent<exSprite>();

		var atlas	= head.atlas;

		foreach( var frame in frames )
		{
			frame.headSpriteIndex	= atlas.GetIndexByName(frame.headSpriteName);
			frame.bodySpriteIndex	= atlas.GetIndexByName(frame.bodySpriteName);
		}

		parent = transform.parent.GetComponent<RockingReindeer>();

		// One transform per charaAnchor entry, so GetCharaTransform indices must stay below
		// charaAnchor.Length.
		charaTransforms	= new CharaTransform[charaAnchor.Length];

		for( int i=0; i<charaAnchor.Length; i++ )
		{
			charaTransforms[i]	= new CharaTransform();
		}
	}

	void Awake()
	{
		_Initialize();
	}

	Vector3 _RevisionTurn(Vector3 p)
	{
		return parent.RevisionTurn(p);
	}

	public class CharaTransform
	{
		public Vector3	position;
		public float	rotate;
	}

	public CharaTransform GetCharaTransform(int index)
	{
		return charaTransforms[index];
	}

	public void SetSaddlePosition()
	{
		saddlePosition = transform.localPosition;
	}
	
	public void ResetParam()
	{
		saddlePosition = Vector3.zero;
		rotate	= Quaternion.Euler( Vector3.zero );
	}

	public void SetAngle( float angle )
	{
		// Tilts the view rotation by angle degrees about the negative X axis.
		rotate = eyeRotate * Quaternion.AngleAxis( angle, Vector3.left );
		saddlePosition = transform.localPosition;

		// アニメーションの位置決定
		int	index = 0;

		// Picks the nearest rotateDefs entry, which needs at least one entry and angles sorted
		// ascending. With angles 0, 1, 2: angle 1.4 lies in 1..2 and 3 >= 2.8 gives index 1; angle
		// 1.6 gives 3 < 3.2 and index 2; an exact midpoint picks the lower entry.
		if( angle <= rotateDefs[0].angle )
		{
			index = 0;
		}
		else if( rotateDefs[rotateDefs.Length-1].angle <= angle )
		{
			index = rotateDefs.Length-1;
		}
		else
		{
			for( int i=1; i<rotateDefs.Length; i++ )
			{
				float min	= rotateDefs[i-1].angle;
				float max	= rotateDefs[i+0].angle;
				if( angle >= min && angle <= max )
				{
					if( min + max >= angle + angle )
					{
					index	= i-1;
					}
					else
					{
					index	= i-0;
					}
					break;
				}
			}
		}

		var rotateDiff		= rotateDefs[index];

		_SetFrame(frames[rotateDiff.frameIndex]);

		for( int i=0; i<charaAnchor.Length; i++ )
		{
			// サドル基準
			saddlePosition.z = 0;

			// charaPositions and charaRotations are indexed by frameIndex, so they need an element
			// per frame.
			Vector3	newPositionA	= parent.TransformPoint(charaPositions[rotateDiff.frameIndex])+saddlePosition;
			charaTransforms[i].position = newPositionA;

			// A turned parent mirrors the rider rotation by flipping its sign.
			if( parent.IsTurned() )
			{
				charaTransforms[i].rotate = -charaRotations[rotateDiff.frameIndex];
			}
			else
			{
				charaTransforms[i].rotate = charaRotations[rotateDiff.frameIndex];
			}
		}
	}

	void _SetFrame(FrameDef frame)
	{
		var atlas	= head.atlas;

		// Any pending load on both sprites is cancelled before the new frame is set, and a load
		// for the new frame is requested afterwards.
		head.CancelLoad();
		body.CancelLoad();

		head.SetSprite(atlas, frame.headSpriteIndex, false);
		body.SetSprite(atlas, frame.bodySpriteIndex, false);

		head.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.STACK_NORMAL);
		body.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.STACK_NORMAL);

		DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(head);
		DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(body);
	}
}
