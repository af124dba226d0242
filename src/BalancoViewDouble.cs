/*
 * Places a seat hung from four cords at a given swing angle, swaps its sprites to the pose nearest
 * that angle, redraws the cords and returns the rider's angle and position. Start resolves sprite
 * names to atlas indices, caches the eye rotation and the "sit" child with its z, then calls
 * SetSitBoardTransform(0), so later calls depend on that setup. SetSitBoardTransform also records
 * the angle for GetAngle. Positions pass through balanco.RevisionTurn, and balanco.IsTurned flips
 * the sign of the rider angle.
 */
using System;
using System.Linq;
using UnityEngine;

public class BalancoViewDouble : MonoBehaviour
{
	[Serializable]
	public class CharaPosition
	{
		public float angle;
		public Vector3 offset;
	}

	[Serializable]
	public class SitObjectDefine
	{
		public float keyRotateAngle;

		public string[] spriteNames;
		public Vector2 spriteOffset;
		public Vector2[] sitOptionSpriteOffsets;

		public Vector3[] cordAnchorOffsets;
		public Vector2 charSitOffset;

		public Vector3 boardCenterOffset;

		/// <summary>
		/// Filled in Start with one atlas index per name in spriteNames, in the same order.
		/// </summary>
		[HideInInspector] public int[] spriteIndices;
	}

	[SerializeField]
	exSprite[] sitPartsSprites;
	[SerializeField]
	BalancoDouble balanco;
	[SerializeField]
	Vector3 eyeRotate1;

	[SerializeField]
	Vector3 eyeRotate2;
	Quaternion eyeRotate;


	[SerializeField]
	public SitObjectDefine[] sitObjectDefs;
	public Vector3[] cordBeginPoints;

	[SerializeField]
	BalancoCord[] cords;
	[SerializeField]
	float cordLength;
	[SerializeField]
	Vector3 cordRotateAxis;

	Transform sitTransform;

	public Vector3 cordAnchor;

	float sitObjectZ;
	/// <summary>
	/// Last angle given to SetSitBoardTransform; 0 after Start.
	/// </summary>
	float m_Angle;

	[SerializeField]
	Vector3 boardOffset;


	[SerializeField]
	Vector3 charaSwingAxis;

	[SerializeField]
	Vector3 charaOffset;
	[SerializeField]
	public Vector3 charaOffsetAddWeight;
	[SerializeField]
	float charaOffsetZ;
	[SerializeField]
	public float charaOffsetZAddWeight;
	[SerializeField]
	public Vector3 charaOffsetAddSleep;
	[SerializeField]
	float charaAngleMultipier;
	[SerializeField]
	float minCharaAngle;
	[SerializeField]
	float maxCharaAngle;


	///////////////////////////////////////////////////////////////////////////

	Vector3 _RevisionTurn(Vector3 p)
	{
		return balanco.RevisionTurn(p);
	}

	void _InitializeSpriteIndex()
	{
		// All names are resolved against the first seat sprite's atlas.
		var atlas = sitPartsSprites[0].atlas;

		foreach (var def in sitObjectDefs)
		{
			int _Search(string name)
			{
				return atlas.GetIndexByName(name);
			}

			def.spriteIndices = def.spriteNames.Select(_Search).ToArray();
		}
	}

	// Use this for initialization
	void Start()
	{
		_InitializeSpriteIndex();

		// eyeRotate2 is applied before eyeRotate1.
		eyeRotate = Quaternion.Euler(eyeRotate1) * Quaternion.Euler(eyeRotate2);

		sitTransform = transform.FindChild("sit");

		sitObjectZ = sitTransform.localPosition.z;

		SetSitBoardTransform(0);
	}

	/// <summary>
	/// Needs keys in ascending order; returns the nearest key's pose, so with keys 0 and 30, an
	/// angle of 14 gives 0 and 15 gives 30.
	/// </summary>
	SitObjectDefine _GetSitObjectDef(float angle)
	{
		if (angle <= sitObjectDefs[0].keyRotateAngle)
		{
			return sitObjectDefs[0];
		}

		if (sitObjectDefs[sitObjectDefs.Length - 1].keyRotateAngle <= angle)
		{
			return sitObjectDefs[sitObjectDefs.Length - 1];
		}

		for (int i = 0; i < sitObjectDefs.Length - 1; i++)
		{
			var a = sitObjectDefs[i].keyRotateAngle;
			var b = sitObjectDefs[i + 1].keyRotateAngle;

			if (a <= angle && angle < b)
			{
				if ((a + b) / 2 <= angle)
				{
					return sitObjectDefs[i + 1];
				}
				else
				{
					return sitObjectDefs[i + 0];
				}
			}
		}

		return sitObjectDefs[sitObjectDefs.Length - 1];
	}

	public float GetAngle()
	{
		return m_Angle;
	}

	public CharaPosition SetSitBoardTransform(float angle)
	{
		m_Angle = angle;

		var sitObjectDef = _GetSitObjectDef(angle);
		var quat = eyeRotate * Quaternion.AngleAxis(angle, cordRotateAxis);

		// Swings a downward vector of length cordLength, then adds the anchor minus the pose's
		// board center plus the field boardOffset.
		var sitPosition = quat * new Vector3(0, -cordLength, 0);
		var boardOffset = cordAnchor - sitObjectDef.boardCenterOffset + this.boardOffset;
		sitPosition += boardOffset;
		// Keeps the seat at the depth it had when Start ran.
		sitPosition.z = sitObjectZ;

		sitPosition = _RevisionTurn(sitPosition);
		sitTransform.localPosition = sitPosition;

		var atlas = sitPartsSprites[0].atlas;
		var sitOffset = (Vector2)_RevisionTurn(sitObjectDef.spriteOffset);

		for (int i = 0; i < sitPartsSprites.Length; i++)
		{
			var sprite = sitPartsSprites[i];
			sprite.SetSprite(atlas, sitObjectDef.spriteIndices[i], false);
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite, sitObjectDef.spriteNames[i]);

			// Missing or too few option offsets fall back to zero.
			var indexSpriteOffset = sitObjectDef.sitOptionSpriteOffsets == null || i >= sitObjectDef.sitOptionSpriteOffsets.Length ? Vector2.zero : (Vector2)_RevisionTurn(sitObjectDef.sitOptionSpriteOffsets[i]);
			sprite.offset = sitOffset + indexSpriteOffset;
		}

		var b0 = _RevisionTurn(cordBeginPoints[0]);
		var b1 = _RevisionTurn(cordBeginPoints[1]);
		// Each begin point feeds two cords, so cords and cordAnchorOffsets each need four entries.
		var beginPoints = new Vector3[] { b0, b0, b1, b1 };

		for (int i = 0; i < beginPoints.Length; i++)
		{
			// Anchor goes from seat space to world space and back to this object's space.
			var p = sitTransform.TransformPoint(_RevisionTurn(sitObjectDef.cordAnchorOffsets[i]));
			p = transform.InverseTransformPoint(p);

			cords[i].SetPoint(beginPoints[i], p);
		}

		var charPos = new CharaPosition();
		// Clamped before scaling; turned swings use the negated angle.
		charPos.angle = Mathf.Clamp(balanco.IsTurned() ? (-angle) : angle, minCharaAngle, maxCharaAngle) * charaAngleMultipier;
		charPos.offset = quat * charaSwingAxis + charaOffset + (Vector3)sitObjectDef.charSitOffset;
		// Rider depth is fixed whatever the swing.
		charPos.offset.z = charaOffsetZ;

		charPos.offset = balanco.TransformPoint(charPos.offset);

		return charPos;
	}
}
