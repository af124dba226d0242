/*
 * Turns a tilt angle into the on-screen shape of a seesaw board drawn as three sheared border
 * sprites (top, front, side), and places the grip, seat and cushion sprites around it.
 * _Initialize, run from Awake (also in edit mode because of ExecuteInEditMode), precomputes twelve
 * box corners, finds the named child sprites, resolves atlas indices for every FrameDef and
 * fetches Seesaw from the parent. SetAngle fills charaTransforms and the two center points, so
 * GetCharaTransform and GetCenterCharaPosition only hold meaningful values after it has run.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class SeesawBoard : MonoBehaviour
{
    public class CharaTransform
    {
        public Vector3 position;		// ローカル座標
		public float rotate;
    }

    [Serializable]
    public class FrameDef
    {
        public string	gripSpriteName;
        public string	seat1SpriteName;
        public string	seat2SpriteName;

        // エディタ表示を更新しないように フィールドで定義する
		[NonSerialized]
        public int		gripSpriteIndex;
        [NonSerialized]
        public int		seat1SpriteIndex;
        [NonSerialized]
        public int		seat2SpriteIndex;
    }

	/// <summary>
	/// Keyframe for SetAngle: the entry whose angle is nearest the tilt is chosen, its frameIndex
	/// picks an element of frames, and its offsets shift the rotated part anchors. The lookup
	/// assumes entries sorted by ascending angle.
	/// </summary>
	[Serializable]
	public class RotateDef
	{
		public float	angle;
		public int		frameIndex;
		public Vector3	gripOffset;
		public Vector3	seatOffset;
		public Vector3	cushionOffset;
	}

    [SerializeField]
    private exSpriteBorder  mainBoard;
    [SerializeField]
    private exSpriteBorder  frontBoard;
    [SerializeField]
    private exSpriteBorder  sideBoard;

    /// <summary>
    /// Fixed view rotation: every point is turned -45° about Y, then tilted 30° about X, before
    /// being flattened to XY.
    /// </summary>
    private Quaternion      eyeRotate;
    private Seesaw			seesaw;

    [SerializeField]
    private Vector3         boardSize;
    /// <summary>
    /// p0–p3 are the top face (y = +h), p4–p7 the front (z = +d), p8–p11 the side (x = +w), each
    /// pre-scaled in _Initialize by its face's revision factor around a pivot.
    /// </summary>
    private Vector3         p0;
    private Vector3         p1;
    private Vector3         p2;
    private Vector3         p3;

    private Vector3         p4;
    private Vector3         p5;
    private Vector3         p6;
    private Vector3         p7;

    private Vector3         p8;
    private Vector3         p9;
    private Vector3         p10;
    private Vector3         p11;

    [SerializeField]
    private Vector3         mainRevision = Vector3.one;
    [SerializeField]
    private Vector3         sideRevision = Vector3.one;
    [SerializeField]
    private Vector3         frontRevision = Vector3.one;


    // Frameの変形係数
    [SerializeField]
    private Vector3         seat1Anchor;
    [SerializeField]
    private Vector3         seat2Anchor;
    [SerializeField]
    private Vector3         grip1Anchor;
    [SerializeField]
    private Vector3         grip2Anchor;
    [SerializeField]
    private Vector3         cushion1Anchor;
    [SerializeField]
    private Vector3         cushion2Anchor;
    /// <summary>
    /// Ends of the line GetCenterCharaPosition interpolates along, once SetAngle rotates them into
    /// center1Point and center2Point.
    /// </summary>
    [SerializeField]
    private Vector3         center1Anchor;
    [SerializeField]
    private Vector3         center2Anchor;
    [SerializeField]
    private Vector3         centerCharaOffset;		// 板の上の猫の中心位置 (Bench本体のローカル座標)

    private Vector3         center1Point;
    private Vector3         center2Point;


	// 板の上の猫の位置
    [SerializeField]
    private Vector3[]           charaAnchor;		// ローカル座標
	/// <summary>
	/// Replaces the z of each character position, added to the seesaw's local z; it needs an entry
	/// per charaAnchor, and GetCenterCharaPosition also reads index 2.
	/// </summary>
	[SerializeField]
	private float[]				charaPositionZ;
	private CharaTransform[]	charaTransforms;

	[SerializeField]
	public Vector3[]			standOffset;
	[SerializeField]
	public Vector3[]			sitOffset;

	// 角度によってネコの回転を変える係数
	[SerializeField]
	private float				charaRotateCofficient;

    // 他のスクリプトで使うからpublic
    public exSprite         grip1;
    public exSprite         grip2;
    public exSprite         seat1;
    public exSprite         seat2;
    public exSprite         cushion1;
    public exSprite         cushion2;
    public FrameDef[]       frames;
	/// <summary>
	/// Must hold at least one entry; SetAngle reads the first and last unconditionally.
	/// </summary>
	public RotateDef[]		rotateDefs;


    void _Initialize()
    {
        eyeRotate = Quaternion.Euler(30, 0, 0) * Quaternion.Euler(0, -45, 0);
		
		Vector3		refPoint = new Vector3(0, boardSize.y, 0);

        float   w = boardSize.x;
        float   h = boardSize.y;
        float   d = boardSize.z;

        p0 = _Revision(new Vector3(w, h, d), refPoint, mainRevision);
        p1 = _Revision( new Vector3(-w, h, d), refPoint, mainRevision);
        p2 = _Revision( new Vector3(w, h, -d), refPoint, mainRevision);
        p3 = _Revision(new Vector3(-w, h, -d), refPoint, mainRevision);

        p4 = _Revision(new Vector3(w, -h, d), new Vector3(-w, -h, d), frontRevision);
        p5 = _Revision(new Vector3(-w, -h, d), new Vector3(-w, -h, d), frontRevision);
        p6 = _Revision(new Vector3(w, h, d), new Vector3(-w, -h, d), frontRevision);
        p7 = _Revision(new Vector3(-w, h, d), new Vector3(-w, -h, d), frontRevision);

        p8 = _Revision(new Vector3(w, -h, -d), new Vector3(w, -h, -d), sideRevision);
        p9 = _Revision(new Vector3(w, h, d), new Vector3(w, -h, -d), sideRevision);
        p10 = _Revision(new Vector3(w, h, -d), new Vector3(w, -h, -d), sideRevision);
        p11 = _Revision(new Vector3(w, -h, d), new Vector3(w, -h, -d), sideRevision);

        Transform   t = transform;

        // スプライト初期化
		grip1 = t.FindChild("grip1").GetComponent<exSprite>();
		// Each child, grip1 included, must exist under this exact name; otherwise FindChild
		// returns null and the GetComponent call throws.
		grip2 = t.FindChild("grip2").GetComponent<exSprite>();
		seat1 = t.FindChild("seat1").GetComponent<exSprite>();
		seat2 = t.FindChild("seat2").GetComponent<exSprite>();
		cushion1 = t.FindChild("cushion1").GetComponent<exSprite>();
		cushion2 = t.FindChild("cushion2").GetComponent<exSprite>();

        // SpritesがnullでもIndex検索できる様にAtlasは最初のSpriteから取得する
        // GameObject（と関連コンポーネント）のDisabled状態でも
        // Sprite参照情報が格納されている事を期待している
        exAtlas     atlas = grip1.atlas;

        for (int i = 0; i < frames.Length; i++)
        {
            frames[i].gripSpriteIndex = atlas.GetIndexByName(frames[i].gripSpriteName);
            frames[i].seat1SpriteIndex = atlas.GetIndexByName(frames[i].seat1SpriteName);
            frames[i].seat2SpriteIndex = atlas.GetIndexByName(frames[i].seat2SpriteName);
        }

		// This object must sit directly under the one carrying Seesaw; all RevisionTurn,
		// TransformPoint and IsTurned calls go through this reference.
		seesaw = transform.parent.GetComponent<Seesaw>();

		// charaTransforms(配列)　を一つづつ作る
		charaTransforms = new CharaTransform[charaAnchor.Length];
		for (int i = 0; i < charaAnchor.Length; ++i)
		{
			charaTransforms[i] = new CharaTransform();
		}
    }
    
    void Awake()
    {
        _Initialize();
    }

	/// <summary>
	/// Vector3.Lerp clamps t to 0..1: 0 gives center1Point, 1 gives center2Point. The z is then
	/// replaced, e.g. seesaw z 10 and charaPositionZ[2] = -0.3 give 9.7.
	/// </summary>
	public Vector3 GetCenterCharaPosition(float t)
	{
		Vector3		cp = Vector3.Lerp(center1Point, center2Point, t);

		cp.z = seesaw.transform.localPosition.z + charaPositionZ[2];

		return cp;
	}

	// 板の相対位置を修正(板のレンダリングが影響される　ex2Dだから)
    static Vector3 _Revision(Vector3 p, Vector3 root, Vector3 revision)
    {
        // Scales p away from root per axis: p (2, 1, 0.5), root (0, 1, 0), revision (0.5, 1, 1)
        // gives (1, 0, 0.5) + root = (1, 1, 0.5).
        return Vector3.Scale(p - root, revision) + root;
    }

	// シーソーの裏返り修正
	Vector3	 _RevisionTurn( Vector3 p )
	{
		return seesaw.RevisionTurn( p );
	}

	public CharaTransform	GetCharaTransform(int index)
	{
		return charaTransforms[index];
	}
	
    public void SetAngle(float angle)
    {
		Quaternion	rotation = eyeRotate * Quaternion.AngleAxis(angle, Vector3.left);

		// Corners are ordered so p2→p0 is one edge and p1 is diagonally opposite p2, e.g. top face
		// (w,h,-d)→(w,h,d) with p1 (-w,h,d); the front and side calls keep that pattern.
		_SetBoard(mainBoard,  rotation*p0, rotation*p1, rotation*p2, rotation*p3);
		_SetBoard(frontBoard, rotation*p6, rotation*p4, rotation*p7, rotation*p5);
		_SetBoard(sideBoard,  rotation*p10, rotation*p8, rotation*p9, rotation*p11);

		Vector3		pos = transform.localPosition;
		float		zori = seesaw.transform.localPosition.z;
		for (int i = 0; i < charaAnchor.Length; ++i)
		{
			Vector3		tp;

			// The anchor rotates with the board, is mapped by seesaw.TransformPoint and offset by
			// this board's local position; z is then overwritten so depth comes from
			// charaPositionZ.
			tp = seesaw.TransformPoint(rotation * charaAnchor[i]) + pos;
			tp.z = zori + charaPositionZ[i];
			charaTransforms[i].position = tp;
			// Example: angle 10, coefficient 0.5 gives -5, or 5 when the seesaw reports IsTurned.
			charaTransforms[i].rotate = (seesaw.IsTurned() ? angle : -angle) * charaRotateCofficient;
		}

		center1Point = seesaw.TransformPoint(rotation * center1Anchor) + pos;
		center2Point = seesaw.TransformPoint(rotation * center2Anchor) + pos;

		// Angles at or beyond either end clamp to the first or last RotateDef; otherwise the loop
		// finds the bracketing pair.
		int			frameIndex = 0;

		// FrameDef を索
		if (angle <= rotateDefs[0].angle)
		{
			frameIndex = 0;
		}
		else if (rotateDefs[rotateDefs.Length-1].angle <= angle)
		{
			frameIndex = rotateDefs.Length-1;
		}
		else
		{
			for (int i = 1; i < rotateDefs.Length; ++i)
			{
				float	angleLo = rotateDefs[i-1].angle;
				float	angleHi = rotateDefs[i].angle;

				if (angle < angleLo || angleHi < angle)
				{
					continue;
				}

				// Picks the nearer end: with angles (-20, 0, 20) and angle 12, i = 2 brackets it
				// and 20 < 24 selects 2; angle 8 gives 20 < 16 false, so 1. An exact midpoint goes
				// to the lower index.
				frameIndex = ((angleLo+angleHi) < (angle+angle)) ? (i):(i-1);
				break;
			}
		}

		RotateDef	rotateDef = rotateDefs[frameIndex];
		Vector3		gripOffset = rotateDef.gripOffset;
		Vector3		seatOffset = rotateDef.seatOffset;
		Vector3		cushionOffset = rotateDef.cushionOffset;

		// Frame切り替え
		_SetFrame(frames[rotateDef.frameIndex]);

        seat1.transform.SetLocalXY(_RevisionTurn(rotation * seat1Anchor + seatOffset));
        seat2.transform.SetLocalXY(_RevisionTurn(rotation * seat2Anchor + seatOffset));
        grip1.transform.SetLocalXY(_RevisionTurn(rotation * grip1Anchor + gripOffset));
        grip2.transform.SetLocalXY(_RevisionTurn(rotation * grip2Anchor + gripOffset));
        cushion1.transform.SetLocalXY(_RevisionTurn(rotation * cushion1Anchor + cushionOffset));
        cushion2.transform.SetLocalXY(_RevisionTurn(rotation * cushion2Anchor + cushionOffset));
	}

    /// <summary>
    /// Vector3 arguments convert to Vector2, dropping z. The face is fitted as a parallelogram: a =
    /// p0 - p2 is an edge, b = p1 - p2 the diagonal; b's part along a gives the slant, its part
    /// across a the other side. Example: p2 (0,0), p0 (4,0), p1 (5,2) give length 4, dot 5,
    /// penetration -1, width 2, shear -0.5, centre (2.5, 1), angle 0.
    /// </summary>
    void _SetBoard(exSpriteBorder sprite, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
    {
        p0 = _RevisionTurn(p0);
        p1 = _RevisionTurn(p1);
        p2 = _RevisionTurn(p2);
        p3 = _RevisionTurn(p3);

		Vector2	a = p0 - p2;
		float	length = a.magnitude;
		Vector2	x = a / length;

		Vector2	b = p1 - p2;

		// a の b への正射影（もしくは bのaへの正射影）
		float	dot = Vector2.Dot(x, b);
		// bのaに対する射影線分を引いた長さ
		float	penetration = length - dot;

		// 平行四辺形として capを計算
		Vector2	n = x * dot - b;
		float	width = n.magnitude;

		// このタイミングで boardsize 計算
		Vector2	p = p2 - p0;
		float	height = p.magnitude;

		// shear 計算
		float	shear = penetration / width;

		// Keeps the sprite's z and moves it to the midpoint of p1 and p2, the face center since
		// they are opposite corners.
		Vector3		v = sprite.transform.localPosition;
		float		z = v.z;
		v = (p1 + p2) * 0.5f;
		v.z = z;

		// 裏返ったらshearを反転
		if (seesaw.IsTurned())
		{
			shear = -shear;
		}

		// position に中点
		sprite.transform.localPosition = v;
		// rotation に板の角度
		sprite.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Atan2(a.y, a.x) * Mathf.Rad2Deg);
		// boardsize 設定
		sprite.width  = height / sprite.scale.x;
		sprite.height = width / sprite.scale.y;
		// shear 設定
		sprite.shear = new Vector2(shear, 0);
    }

    private void _SetFrame(FrameDef frame)
    {
        exAtlas atlas = grip1.atlas;

        grip1.SetSprite(atlas, frame.gripSpriteIndex, false);
        grip2.SetSprite(atlas, frame.gripSpriteIndex, false);
        seat1.SetSprite(atlas, frame.seat1SpriteIndex, false);
        seat2.SetSprite(atlas, frame.seat2SpriteIndex, false);
    }

    private void SetShear(ref float shear)
    {
        if (ObjectManager.IsAutoChangeMirrorPictureName(seesaw.gameObject) == true)
        {
            return;
        }

        if (seesaw.IsTurned() == true)
        {
            shear = -shear;
        }
    }

    /// <summary>
    /// FrameDef is a class, so the ref argument rewrites the stored seat names; grip names stay.
    /// Indices are re-resolved and the new sprites appear on the next SetAngle.
    /// </summary>
    public void ChangeFramesSprite()
    {
        for (int i = 0; i < frames.Length; ++i)
        {
            FrameDef    frame = frames[i];
            ChangeSpriteName(ref frame.seat1SpriteName, seat1, seesaw.IsTurned());
            ChangeSpriteName(ref frame.seat2SpriteName, seat1, seesaw.IsTurned());
        }

        UpdateSpriteIndex();
    }

    /// <summary>
    /// 名前のみ変更
    /// </summary>
    private void ChangeSpriteName(ref string pic_name, exSprite atlas_pic, bool is_turn)
    {
        // The name changes only when a non-empty mirror name comes back and
        // SpriteUtility.SearchAtlas finds it; otherwise it stays as it was.
        string  old_name = pic_name;

        string  new_name = ObjectManager.GetMirrorPictureName(old_name, is_turn);
        if (new_name == string.Empty)
        {
            return;
        }

        SpriteUtility.SpriteInfo    texture_info = SpriteUtility.SearchAtlas(atlas_pic, new_name);
        if (texture_info == null)
        {
            return;
        }

        pic_name = new_name;
    }

    private void UpdateSpriteIndex()
    {
        exAtlas atlas = grip1.atlas;

        foreach (FrameDef frame in frames)
        {
            frame.gripSpriteIndex = atlas.GetIndexByName(frame.gripSpriteName);
            frame.seat1SpriteIndex = atlas.GetIndexByName(frame.seat1SpriteName);
            frame.seat2SpriteIndex = atlas.GetIndexByName(frame.seat2SpriteName);
        }
    }
}
