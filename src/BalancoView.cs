/*
 * Positions a seat hung from cords for a given swing angle, swaps its sprites to the pose nearest
 * that angle, redraws the cords and returns where and at what tilt a rider should sit. Start
 * resolves sprite names to atlas indices, caches the combined eye rotation, the "sit" child and
 * its z, then calls SetSitBoardTransform with angle 0. Later calls read those cached values, so
 * they must come after Start. Most positions and offsets pass through balanco.RevisionTurn, and
 * balanco.IsTurned also flips the sign of the rider angle.
 */
using System;
using System.Linq;
using UnityEngine;

public class BalancoView : MonoBehaviour {
	[Serializable]
	public class CharaPosition {
		public float angle;
		public Vector3 offset;
	}

	[Serializable]
	public class SitObjectDefine {
		public float keyRotateAngle;

		public string[] spriteNames;
		public Vector2 spriteOffset;
		public Vector2[] sitOptionSpriteOffsets;
		public Vector2 turnChangeSpriteOffset;

		public Vector3[] cordAnchorOffsets;
		public Vector2 charSitOffset;

		public Vector3 boardCenterOffset;

		public string[] fixedSpriteNames;

		/// <summary>
		/// Filled in Start with one atlas index per entry of spriteNames, in the same order, so it
		/// needs at least as many names as there are seat sprites.
		/// </summary>
		[HideInInspector] public int[] spriteIndices;
	}

	[SerializeField]
	exSprite[] sitPartsSprites;
	[SerializeField]
	Balanco balanco;
	[SerializeField]
	Vector3 eyeRotate1;

	[SerializeField]
	Vector3 eyeRotate2;
	/// <summary>
	/// Cached in Start and put in front of every swing rotation.
	/// </summary>
	Quaternion eyeRotate;


	[SerializeField]
	bool isFunassyi;
	[SerializeField]
	bool isRascal;
	[SerializeField]
	Transform eventCharacterOptionsRoot;
	public exSprite[] fixedPartsSprite;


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

	/// <summary>
	/// z of the sit child when Start ran; every seat position is forced back to this depth.
	/// </summary>
	float sitObjectZ;

	[SerializeField]
	Vector3 boardOffset;


	[SerializeField]
	Vector3 charaSwingAxis;

	[SerializeField]
	Vector3 charaOffset;
	[SerializeField]
	float charaOffsetZ;
	[SerializeField]
	float charaAngleMultipier;
	[SerializeField]
	float minCharaAngle;
	[SerializeField]
	float maxCharaAngle;
	[SerializeField]
	bool enableCharaRotateRevision = true; //!< キャラクタの回転補正の有効フラグ
	[SerializeField]
	Vector3 charaRotateOffset = new Vector3(0,0,0); //!< キャラクタの回転補正する段差のオフセット


	///////////////////////////////////////////////////////////////////////////

	Vector3 _RevisionTurn(Vector3 p) {
		return balanco.RevisionTurn(p);
	}

	void _InitializeSpriteIndex() {
		// Every def is resolved against the atlas of the first seat sprite, so all names must
		// exist in that one atlas.
		var atlas = sitPartsSprites[0].atlas;

		foreach (var def in sitObjectDefs) {
			int _Search(string name) {
				return atlas.GetIndexByName(name);
			}

			def.spriteIndices = def.spriteNames.Select(_Search).ToArray();
		}
	}

	/// <summary>
	/// eyeRotate2 is applied first and eyeRotate1 after it, because of the order of the product.
	/// </summary>
	Quaternion CalculateEyeRotate() {
		return Quaternion.Euler(eyeRotate1) * Quaternion.Euler(eyeRotate2);
	}

	// Use this for initialization
	void Start () {
		_InitializeSpriteIndex();

		eyeRotate = CalculateEyeRotate();

		// A child named "sit" must exist; it is the transform moved on every call.
		sitTransform = transform.FindChild("sit");

		sitObjectZ = sitTransform.localPosition.z;

		if(HasRascal() == true)
		{
			eventCharacterOptionsRoot = transform.FindChild("options_root");
		}

		SetSitBoardTransform(0);
	}


	/// <summary>
	/// Returns the pose with the nearest key, clamping below the first and above the last; with
	/// keys -30, 0, 30 an angle of 10 falls in [0, 30) under the midpoint 15 and gets key 0, while
	/// 20 gets key 30.
	/// </summary>
	SitObjectDefine _GetSitObjectDef(float angle) {
		if(angle <= sitObjectDefs[0].keyRotateAngle) {
			return sitObjectDefs[0];
		}

		if(sitObjectDefs[sitObjectDefs.Length-1].keyRotateAngle <= angle) {
			return sitObjectDefs[sitObjectDefs.Length-1];
		}

		for(int i = 0; i < sitObjectDefs.Length-1; i++) {
			var a = sitObjectDefs[i].keyRotateAngle;
			var b = sitObjectDefs[i+1].keyRotateAngle;

			if(a <= angle && angle < b) {
				if((a+b)/2 <= angle) {
					return sitObjectDefs[i+1];
				} else {
					return sitObjectDefs[i+0];
				}
			}
		}

		return sitObjectDefs[sitObjectDefs.Length-1];
	}


	bool HasRascal() {
		return isRascal && (fixedPartsSprite != null) && (fixedPartsSprite.Length > 0);
	}

	Vector3 CalculateSitPosition(Quaternion rotate, SitObjectDefine def) {
		// The downward vector of length cordLength is turned by the swing rotation, then shifted
		// by the anchor minus this pose's board center plus the field boardOffset, which the local
		// variable shadows.
		var sitPosition = rotate * new Vector3(0, -cordLength, 0);
		var boardOffset = cordAnchor - def.boardCenterOffset + this.boardOffset;
		sitPosition += boardOffset;
		sitPosition.z = sitObjectZ;

		sitPosition = _RevisionTurn(sitPosition);
		return sitPosition;
	}


	public CharaPosition SetSitBoardTransform(float angle) {
		var sitObjectDef = _GetSitObjectDef(angle);
		var quat = eyeRotate * Quaternion.AngleAxis(angle, cordRotateAxis);

		sitTransform.localPosition =  CalculateSitPosition(quat, sitObjectDef);

		var atlas = sitPartsSprites[0].atlas;
		var sitOffset = (Vector2)_RevisionTurn(sitObjectDef.spriteOffset);

		for(int i = 0; i < sitPartsSprites.Length; i++) {
			var sprite = sitPartsSprites[i];

			// Only sprite 2 gets a "_reverse" sprite, looked up by name rather than by cached
			// index, with its own turnChangeSpriteOffset.
			if(isFunassyi == true && balanco.IsTurned() == true && i == 2) {
				SpriteUtility.SetSpriteFromName(sprite, sitObjectDef.spriteNames[i] + "_reverse");
				DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite, sitObjectDef.spriteNames[i] + "_reverse");

				var turnChangeSpriteOffset = (Vector2)_RevisionTurn(sitObjectDef.turnChangeSpriteOffset);

				sprite.offset = sitOffset + turnChangeSpriteOffset;

			} else {
				sprite.SetSprite(atlas, sitObjectDef.spriteIndices[i], false);
				DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite, sitObjectDef.spriteNames[i]);

				// sitOptionSpriteOffsets is optional: when null or shorter than the sprite list,
				// the sprite uses the pose's base offset alone.
				var indexSpriteOffset = sitObjectDef.sitOptionSpriteOffsets == null || i >= sitObjectDef.sitOptionSpriteOffsets.Length ? Vector2.zero : (Vector2)_RevisionTurn(sitObjectDef.sitOptionSpriteOffsets[i]);
				sprite.offset = sitOffset + indexSpriteOffset;

			}

		}


		//Rascal
		if(HasRascal() == true && sitObjectDef.fixedSpriteNames != null && sitObjectDef.fixedSpriteNames.Length > 0)
		{
			// fixedSpriteNames needs an entry for each fixed sprite.
			var atlasFixed = fixedPartsSprite[0].atlas;
			for(int i = 0; i < fixedPartsSprite.Length; i++) {
				var sprite = fixedPartsSprite[i];
				// Stops any pending load before switching to the new name.
				sprite.CancelLoad();

				SpriteUtility.SetSpriteFromName(sprite, sitObjectDef.fixedSpriteNames[i]);
				sprite.LoadDynamicSprite();
				// Notifies only when the load finished at once.
				if(sprite.IsLoadComplete() == true) {
					DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite, sitObjectDef.fixedSpriteNames[i]);
	   			}
			}
		}

		var cordBeginPoints = CalculateCordBeginPoint();

		for(int i = 0; i < cordBeginPoints.Length; i++) {
			// The anchor offset is taken in the seat's space, moved to world space and back into
			// this object's space, so both cord ends share one space.
			var p = sitTransform.TransformPoint(_RevisionTurn(sitObjectDef.cordAnchorOffsets[i]));
			p = transform.InverseTransformPoint(p);

			var cord = cords[i];
			// Null entries in cords are skipped.
			if(cord != null) {
				cord.SetPoint(cordBeginPoints[i], p);
			}
		}

		var charPos = new CharaPosition();
		// With min -20, max 20 and multiplier 0.5, an angle of 30 clamps to 20 and gives 10; when
		// turned, -30 clamps to -20 and gives -10.
		charPos.angle = Mathf.Clamp(balanco.IsTurned() ? (-angle) : angle, minCharaAngle, maxCharaAngle) * charaAngleMultipier;
		charPos.offset = quat * charaSwingAxis + charaOffset + (Vector3)sitObjectDef.charSitOffset;

		if(enableCharaRotateRevision)
		{
			// Turns charaRotateOffset about z by the rider angle, with the sign reversed when
			// turned.
			charPos.offset += Quaternion.Euler(0,0, (balanco.IsTurned() ? charPos.angle : -charPos.angle)) * charaRotateOffset;
		}

		// Set after all additions, so no earlier term can change the rider depth.
		charPos.offset.z = charaOffsetZ;

		charPos.offset = balanco.TransformPoint(charPos.offset);

		// Both sides are computed the same way, so the exact comparison matches whenever the clamp
		// hit a limit, and the swing sound plays on each such call.
		if(charPos.angle == minCharaAngle * charaAngleMultipier || charPos.angle == maxCharaAngle * charaAngleMultipier) {
			balanco.PlaySwingSE();
		}

		return charPos;
	}
	
	/// <summary>
	/// With two cords or fewer it returns the two points; otherwise it returns four, each point
	/// twice, to pair with cords 0 to 3.
	/// </summary>
	Vector3[] CalculateCordBeginPoint() {
		var b0 = _RevisionTurn(cordBeginPoints[0]);
		var b1 = _RevisionTurn(cordBeginPoints[1]);

		Vector3[] res = null;
		if(cords.Length <= 2) {
			res = new Vector3[] { b0, b1 };
		} else {
			res = new Vector3[] { b0, b0, b1, b1 };
		}

		return res;
	}
}
