// --------------------------------------------------
// include
// --------------------------------------------------
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// お絵描き.
/// </summary>
public class Canvas : DecopartsManager {
	// --------------------------------------------------
	/// <summary>
	/// 作用点.
	/// </summary>
	[SerializeField]
	private Vector3[]		entryPoints;

	/// <summary>
	/// お絵描きする作用点.
	/// </summary>
	[SerializeField]
	private Vector3[]		m_PaintPoints;

	/// <summary>
	/// 絵画スプライト
	/// </summary>
	[SerializeField]
	private exSprite[]		m_PictureSprites;

	/// <summary>
	/// 絵画の色控え取得.
	/// </summary>
	private NonColorChange[]	m_PicturesColor;

	/// <summary>
	/// お絵描きする回数.
	/// </summary>
	[SerializeField]
	private int				paintCount;

	/// <summary>
	/// お絵描き時間.
	/// </summary>
	[SerializeField]
	private float			paintTime;

	/// <summary>
	/// 猫が絵を見ている時間.
	/// </summary>
	[SerializeField]
	private float			appreciationTime;

	/// <summary>
	/// 使用ビット.
	/// </summary>
	private int				used;

	/// <summary>
	/// 絵画が消える時間
	/// </summary>
	[SerializeField]
	private float			eraseTime = 1.0f;

	/// <summary>
	/// 次の絵を作成できるまでの時間
	/// </summary>
	[SerializeField]
	private float			limitTime = 10.0f;

	// --------------------------------------------------
	/// <summary>
	/// 存在する作用点を返す.
	/// </summary>
	/// <returns>存在する作用点.</returns>
	public override Vector3[] GetEntryPoints()
	{
		// Entry points pass through RevisionTurn on each read, which adjusts them for the part's
		// turn.
		return RevisionTurn(entryPoints);
	}

	// --------------------------------------------------
	/// <summary>
	/// 作用点が使用中であるかを取得する.
	/// </summary>
	/// <returns>作用点が使用中ならtrue.</returns>
	public override bool IsBusy()
	{
		// used is a bit mask of entry points. IsUsable sets at most one bit at a time, and Finish
		// or OnDecopartsMoving clears it.
		return used != 0;
	}
	public override bool IsAllBusy()
	{
		// One cat occupies the whole canvas, so busy and all busy mean the same thing.
		return IsBusy();
	}

	// --------------------------------------------------
	/// <summary>
	/// デコパーツでアニメーションをしているか.
	/// </summary>
	/// <returns>true - 再生中.</returns>
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	// --------------------------------------------------
	public override bool IsBusyByEntryPoint(int i)
	{
		// The index is ignored, because any occupied point makes every point busy.
		return IsAllBusy();
	}

	// --------------------------------------------------
	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		used = 0;
		
		// Caches the NonColorChange of each picture sprite at the same index. Every sprite needs
		// one, because Paint and _ErasePicture write to it.
		m_PicturesColor = new NonColorChange[m_PictureSprites.Length];
		for(int i = 0; i < m_PictureSprites.Length; ++i) {
			m_PicturesColor[i] = m_PictureSprites[i].gameObject.GetComponent<NonColorChange>();
		}
	}

	// --------------------------------------------------
	/// <summary>
	/// 終了.
	/// </summary>
	/// <param name="useFlag">使用フラグ.</param>
	public void Finish(int useFlag)
	{
		// Clears only the given bits, as OnDecopartsMoving does, but leaves the picture shown.
		used &= ~useFlag;
	}

	/// <summary>
	/// デコパーツ移動時の演出
	/// </summary>
	public void OnDecopartsMoving( int useFlag ) {
		used &= ~useFlag;
		// Moving the part frees the painter's bit and fades out any picture.
		ErasePicture();
	}

	// --------------------------------------------------
	/// <summary>
	/// 絵画を消す
	/// </summary>
	public void ErasePicture() {
		StartCoroutine(_ErasePicture());
	}

	/// <summary>
	/// Fades every sprite from its current colour to transparent white over eraseTime seconds. With
	/// eraseTime 1 and a sprite at alpha 1, its alpha is 0.75 after 0.25 s. Color.Lerp clamps, so
	/// overshooting on the last frame gives alpha 0. An eraseTime of zero or less skips the fade
	/// and hides the sprites at once.
	/// </summary>
	private IEnumerator _ErasePicture() {
		// 絵画の初期色取得
		Color[] fromColors = new Color[m_PictureSprites.Length];
		for(int i = 0; i < m_PictureSprites.Length; ++i) {
			fromColors[i] = m_PictureSprites[i].color;
		}

		// 目的色取得
		Color toColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

		float now = 0.0f;
		float limit = eraseTime;

		while(now < limit) {
			now += Time.deltaTime;
			for(int i = 0; i < m_PictureSprites.Length; ++i) {
				Color nowColor = Color.Lerp(fromColors[i], toColor, now / limit);
				m_PictureSprites[i].color = nowColor;
				// ColorChangeで長押し通知のために色を持ってるやつがあるから合わせる
				m_PicturesColor[i].m_DefaultColor = nowColor;
			}
			yield return null;
		}

		// 消し終えたら表示しない
		for(int i = 0; i < m_PictureSprites.Length; ++i) {
			// Disabling the sprites makes IsPainted return false.
			m_PictureSprites[i].enabled = false;
		}
		yield return null;
	}

	// --------------------------------------------------
	/// <summary>
	/// 現在使用可能か.
	/// </summary>
	/// <returns>使用可能ならtrue.</returns>
	protected override Param IsUsable(Character chara)
	{
		// Only one cat may paint at a time.
		if (used != 0)
		{
			return null;
		}

		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

		for (int i = 0; i < entryPoints.Length; ++i)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			int useBit = (1 << i);

			// 指定された作用点が使用中なら処理をスキップ.
			if ((useBit & used) != 0)
			{
				continue;
			}

			// もし、作用点と猫の位置が遠すぎる場合はスキップ.
			if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// 使用開始.
			used |= useBit;

			// パラメータ生成.
			RoutineParam param = new RoutineParam();
			// used was zero on entry, so after the OR it equals useBit, the value Finish later
			// clears.
			param.useFlag = used;

			param.isPaintMode = true;
			param.entryPoint = entryPoint;

			// Paint points get the same turn adjustment as entry points, as a new array on each
			// call.
			Vector3[] actionPoints = new Vector3[m_PaintPoints.Length];
			for (int j = 0; j < m_PaintPoints.Length; ++j)
			{
				actionPoints[j] = RevisionTurn(m_PaintPoints[j]);
			}
			param.actionPoints = actionPoints;
			param.paintCount = paintCount;
			param.actionTime = paintTime;

			return CreateParam(CharacterState.Decoparts_Canvas, param);
		}

		return null;
	}
	
	// --------------------------------------------------
	/// <summary>
	/// 絵が描かれているかの判定。
	/// </summary>
	public bool IsPainted() {
		// Returns true as soon as any picture sprite is enabled, whatever its alpha.
		foreach(exSprite ex in m_PictureSprites) {
			if(ex.enabled) {
				return true;
			}
		}
		return false;
	}

	// --------------------------------------------------
	/// <summary>
	/// 指定された絵を描く
	/// </summary>
	public void Paint( int pictureIndex, float percent ) {
		// percent is used directly as alpha, so 0.5 shows the picture half transparent.
		// pictureIndex must be a valid index into m_PictureSprites.
		m_PictureSprites[pictureIndex].enabled = true;
		m_PictureSprites[pictureIndex].color = new Color(1.0f, 1.0f, 1.0f, percent);
		// ColorChangeで長押し通知のために色を持ってるやつがあるから合わせる
		m_PicturesColor[pictureIndex].m_DefaultColor = new Color(1.0f, 1.0f, 1.0f, percent);
	}

	// --------------------------------------------------
	// class
	// --------------------------------------------------
	/// <summary>
	/// Canvas 用パラメータ.
	/// </summary>
	public class RoutineParam {
		public int				useFlag;
		public bool				isPaintMode;
		public Vector3			entryPoint;
		public Vector3[]		actionPoints;
		public int				paintCount;
		public float			actionTime;
	}
}
