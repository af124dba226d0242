/*
 * Draws the swing board for WaterSideViking from a single angle. Start resolves sprite names to
 * atlas indices and places the board at zero. After that, each SetSitBoardTransform call picks the
 * nearest SitObjectDefine for the angle and swings the board about cordAnchor on a rope of
 * cordLength. It also swaps the board sprites, re-stretches the four cords and recomputes every
 * rider's position and tilt. Positions pass through the viking's RevisionTurn and TransformPoint.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WaterSideVikingView : MonoBehaviour
{
	// 置物にするスプライト
	[SerializeField]
	exSprite[] sitPartsSprites;

	[SerializeField]
	WaterSideViking viking;

	[SerializeField]
	Vector3 eyeRotate1;

	[SerializeField]
	Vector3 eyeRotate2;

	/// <summary>
	/// Combined once in Start from the two Euler settings and applied before the swing rotation.
	/// </summary>
	Quaternion eyeRotate;

	[System.Serializable]
	public class SitObjectDefine
	{
		// 回転属性
		public float keyRotateAngle;

		// スプライト情報
		public string[] spriteNames;

		[HideInInspector]
		public int[] spriteIndices;

		public Vector2 spriteOffset;

		public Vector2[] sitOptionSpriteOffsets;

		public Vector3[] cordAnchorOffsets;

		public Vector2[] charSitOffset;

		public Vector3 boardCenterOffset;

		// 番号
		public int index;
	}

	// 設定一覧
	[SerializeField]
	public SitObjectDefine[] sitObjectDefs;

	[SerializeField]
	public Vector3[] cordBeginPoints;

	[SerializeField]
	BalancoCord[] cords;

	[SerializeField]
	float cordLength;

	[SerializeField]
	Vector3 cordRotateAxis;

	Transform sitTransform;

	//ブランコの固定地点
	public Vector3 cordAnchor;

	/// <summary>
	/// The board's depth stays fixed at the local z it had in Start.
	/// </summary>
	float sitObjectZ;

	/// <summary>
	/// 表示回転
	/// </summary>
	[SerializeField]
	float m_Angle;

	public SitObjectDefine CurrentDef;
	public SitObjectDefine BeforeDef;

	// スプライトの表示位置を微調整する
	[SerializeField]
	Vector3 boardOffset;

	[SerializeField]
	Vector3 charaSwingAxis;

	[SerializeField]
	float charaOffsetZ;

	[SerializeField]
	public float[] charaOffsetZAddWeights;

	[SerializeField]
	public Vector3[] characterWeightOffset;
	[SerializeField]
	public Vector3 charaOffsetAddSleep;

	[System.Serializable]
	public class CharaPosition
	{
		public float angle;
		public Vector3 offset;

		public Vector3 offsetWeights;

		public Vector3 slideOffset;
	}
	[SerializeField]
	List<CharaPosition> m_CharaPosition = new List<CharaPosition>();
	

	[SerializeField]
	float charaAngleMultipier;

	[SerializeField]
	float minCharaAngle;

	[SerializeField]
	float maxCharaAngle;


	Vector3 _RevisionTurn(Vector3 p)
	{
		return viking.RevisionTurn(p);
	}

	void _InitializeSpriteIndex()
	{
		// Every define resolves its names against the first sprite's atlas, which
		// SetSitBoardTransform also uses, so all board sprites must share that atlas.
		var atlas = sitPartsSprites[0].atlas;
		foreach (var define in sitObjectDefs)
		{
			int GetIndex(string name)
			{
				return atlas.GetIndexByName(name);
			}
			// The spriteIndices order follows spriteNames, which in turn lines up with
			// sitPartsSprites.
			define.spriteIndices = define.spriteNames.Select(GetIndex).ToArray();
		}
	}

	void Start()
	{
		_InitializeSpriteIndex();


		eyeRotate = Quaternion.Euler(eyeRotate1) * Quaternion.Euler(eyeRotate2);

		sitTransform = transform.FindChild("sit");
		sitObjectZ = sitTransform.localPosition.z;


		// Z回転0でリセットしておく
		SetSitBoardTransform(0.0f);
	}

	/// <summary>
	/// Assumes keyRotateAngle rises through the array. Angles outside the range clamp to the end
	/// defines; inside it, the nearer of the two bracketing keys wins, with exact midpoints going
	/// to the upper one. With keys -20, 0 and 20, angle 8 gives the 0 define, while 10 and 12 give
	/// the 20 define.
	/// </summary>
	WaterSideVikingView.SitObjectDefine _GetSitObjectDef(float angle)
	{
		// 範囲外
		if (angle <= sitObjectDefs[0].keyRotateAngle)
		{
			// latestで返す
			return sitObjectDefs[0];
		}
		else if (sitObjectDefs[sitObjectDefs.Length - 1].keyRotateAngle <= angle)
		{
			return sitObjectDefs[sitObjectDefs.Length - 1];
		}

		for (int i = 0; i < sitObjectDefs.Length - 1; ++i)
		{
			float current = sitObjectDefs[i].keyRotateAngle;
			float next = sitObjectDefs[i + 1].keyRotateAngle;
			if (current <= angle && angle < next)
			{
				return ((current + next) * 0.5f > angle) ? sitObjectDefs[i] : sitObjectDefs[i + 1];
			}
		}

		return sitObjectDefs[sitObjectDefs.Length - 1];
	}

	public float GetAngle() { return m_Angle; }

	public CharaPosition SetSitBoardTransform(float angle, int index = 0)
	{
        m_Angle = angle;

		BeforeDef = _GetSitObjectDef(angle);
        // 置換えできるもの
        var def = _GetSitObjectDef(angle);
		CurrentDef = def;

        // ブランコのY軸を計算
        var rotate = eyeRotate * Quaternion.AngleAxis(angle, cordRotateAxis);
        // The rope starts hanging straight down by cordLength and is then swung by the combined
        // rotation.
        var startPoint = rotate * new Vector3(0, -cordLength, 0) ;

		var baseOffset = cordAnchor - def.boardCenterOffset + boardOffset;
		startPoint += baseOffset;
		// The depth is forced after the offsets are added, so the swing never moves the board in
		// z.
		startPoint.z = sitObjectZ;
        startPoint = _RevisionTurn(startPoint);

		// スプライトポジション反映
		sitTransform.localPosition = startPoint;

		// スプライトを切り替える
		var atlas = sitPartsSprites[0].atlas;
		Vector2 spriteOffset = _RevisionTurn(def.spriteOffset);
		for (int i = 0; i < sitPartsSprites.Length; ++i)
		{
			var sprite = sitPartsSprites[i];
			// Relies on spriteIndices filled in Start, one per board sprite.
			sprite.SetSprite(atlas, def.spriteIndices[i]);
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite, def.spriteNames[i]);

			// A missing or shorter offset array falls back to zero for that sprite.
			Vector2 sitOptionSpriteOffset = def.sitOptionSpriteOffsets == null
				|| i >= def.sitOptionSpriteOffsets.Length
				? Vector2.zero
				: _RevisionTurn(def.sitOptionSpriteOffsets[i]);

			sprite.offset = spriteOffset + sitOptionSpriteOffset;
		}

		// 紐も張替える
		// 手抜き左右を同じにしてるので
		Vector3 leftStart = _RevisionTurn(cordBeginPoints[0]);
		Vector3 rightStart = _RevisionTurn(cordBeginPoints[1]);

		// Four cords: the first two start from the left point and the last two from the right.
		Vector3[] startPoints = new Vector3[] {
			leftStart, leftStart, rightStart, rightStart
		};

		// When cords exist, there must be at least four cords and four cordAnchorOffsets, one for
		// each entry of startPoints.
		if (0 < cords.Length)
		{
			for (int i = 0; i < startPoints.Length; ++i)
			{
				// The attach point is found on the moved board, then converted into this object's
				// local space to match the start points.
				Vector3 attach = sitTransform.TransformPoint(_RevisionTurn(def.cordAnchorOffsets[i]));
				attach = transform.InverseTransformPoint(attach);
				cords[i].SetPoint(startPoints[i], attach);
			}
		}

		
		var charPos = m_CharaPosition[index];
		// Every rider is recomputed on each call, though only the one at index is returned. The
		// tilt is negated unless the viking is turned, clamped to the min and max, then scaled.
		for (int i = 0;  i < m_CharaPosition.ToArray().Length; i++)
		{
			m_CharaPosition[i].angle = Mathf.Clamp(!viking.IsTurned() ? -angle : angle, minCharaAngle, maxCharaAngle) * charaAngleMultipier;
			m_CharaPosition[i].offset = rotate * charaSwingAxis + m_CharaPosition[i].slideOffset + m_CharaPosition[i].offsetWeights + (Vector3)def.charSitOffset[i];
			// Depth is overwritten after the sum, so charaOffsetZ alone sets the rider's local z
			// before TransformPoint.
			m_CharaPosition[i].offset.z = charaOffsetZ;
			m_CharaPosition[i].offset = viking.TransformPoint(m_CharaPosition[i].offset);

		}
		return charPos;

	}
}
