/*
 * Runs an easel decoration with a picture book. IsUsable hands a nearby character an entry point
 * and the turned move points, marking a bit in m_used until Finish clears it; when
 * m_simultaneousUse is false, a single user blocks the whole easel. The easel also tracks whether
 * the player holds puzzle pieces not yet shown in the book. Awake checks the save data through
 * CheckNewPuzzlePiece and subscribes OnAddItem to item events, and SetNewPiece starts or stops the
 * book animation and particles to match.
 */
using UnityEngine;

/// <summary>
/// イーゼル。
/// </summary>
public class Easel : DecopartsManager
{
	/// <summary>
	/// ルーチンのパラメータ。
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;  // 入る座標
		public Vector3[] movePoints; // 移動させるポイント
		public float minSitTime;    // 座る時間(最小)
		public float maxSitTime;    // 座る時間(最大)
		/// <summary>
		/// Holds the slot's bit (1 &lt;&lt; i), not the index itself; this is the value to pass to
		/// Finish.
		/// </summary>
		public int index;
	};

	[SerializeField]
	bool m_simultaneousUse;	// 同時に使用できるかどうか

	[SerializeField]
	Vector3[] m_entryPoints;	// 入場ポイントリスト

	[SerializeField]
	Vector3[] m_movePoints;	// 動かすポイント

	[SerializeField]
	Animation m_dictionaryAnime;	// とじたり、開いたりするアニメーション

	[SerializeField]
	ParticleEmitter m_particle;	// 新しいピースが手に入ったら

	[SerializeField]
	exSprite m_picture;	// イーゼルの絵

	[SerializeField]
	EaselController m_easelController;	// お絵かき帳

	[SerializeField]
	float m_minSitTime = 5.0f;       // 座る時間(最小)

	[SerializeField]
	float m_maxSitTime = 10.0f;      // 座る時間(最大)

	// KyubiのStateを定義.
	[SerializeField]
	CharacterState m_changeState = CharacterState.Decoparts_Easel;

	/// <summary>
	/// Bit i set means entry i is taken.
	/// </summary>
	int m_used;	// 使っている場所

	bool m_isNewPiece = false;	// 新しいピースが手に入ったか

	// 新しいピースが手に入ったか
	public bool IsNewPiece() { return m_isNewPiece; }

	private void OnDestroy()
	{
		PlayerController.I.OnAddItem -= OnAddItem;
	}

	/// <summary>
	/// イーゼルの管理しているお絵かき帳の控え取得
	/// </summary>
	public EaselController GetEaselController()
	{
		return m_easelController;
	}

	public override Vector3[] GetEntryPoints()
	{
		return this.RevisionTurn(m_entryPoints);
	}

	public override void OnObjectTurn()
	{
		// イーゼルの絵も左右反転
		if (m_picture != null)
		{
			// Negating the shear's x mirrors the skew of the picture along with the easel.
			m_picture.shear = new Vector2(m_picture.shear.x * -1.0f, m_picture.shear.y);
		}

		TurnBook();
	}

	/// <summary>
	/// 本がめくれなくなる(開くために左右に当たり判定が動いている)から本の当たり判定もめくり方向と一緒に動かす
	/// </summary>
	private void TurnBook()
	{
		var bookObj = m_easelController.gameObject;
		var sprite = bookObj.GetComponent<exSprite>();
		var mesh_filter = bookObj.GetComponent<MeshFilter>();
		var mesh_collider = bookObj.gameObject.GetComponent<MeshCollider>();

		// スプライトのメッシュ、MeshCollider共にnullでなければ
		if (sprite != null && mesh_filter != null && mesh_collider != null)
		{
			Mesh mesh = null;
			mesh = mesh_filter.sharedMesh;
			if (mesh != null)
			{
				// バウンディングボックス再計算して当たり判定を再設定
				mesh.RecalculateBounds();
				mesh.RecalculateNormals();
				sprite.ForceUpdateMesh(mesh);
				// Giving the recalculated mesh to the collider makes its shape follow the flipped
				// sprite.
				mesh_collider.sharedMesh = mesh;
			}
		}

		// ちょっと拡大しただけで当たり判定が切り替わるので
		transform.localScale = new Vector3(1.0001f, 1.0001f, 1.0f);
	}

	public override bool IsBusy()
	{
		return (m_used != 0);
	}
	public override bool IsAllBusy()
	{
		// Without simultaneous use any user fills the easel; with it, every bit must be set, e.g.
		// 2 entries need m_used == 3.
		return (!this.m_simultaneousUse && this.m_used != 0)
			|| (this.m_simultaneousUse && this.m_used == (1 << this.m_entryPoints.Length) - 1);
	}

	public override bool IsPlayingAnimation()
	{
		return (!this.m_simultaneousUse) ? this.IsBusy() : this.IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Without simultaneous use, every entry reads as busy once anyone is using the easel.
		return (this.m_simultaneousUse) ? (((1 << entryPointIndex) & this.m_used) != 0) : (m_used != 0);
	}

	protected override void Awake()
	{
		base.Awake();

		m_used = 0;

        // OnAddItem stays subscribed until OnDestroy removes it.
        PlayerController.sInstance.OnAddItem += OnAddItem;

		CheckNewPuzzlePiece();
	}

	/// <summary>
	/// 終了。
	/// </summary>
	public void Finish(int useFlag)
	{
		m_used &= ~useFlag;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// 同時利用しない場合、
		// 誰か使っている(=m_usedが0以外)なら使用不可
		if (!this.m_simultaneousUse && this.m_used != 0)
		{
			return null;
		}

		// キャラクターからみたイーゼルの相対距離
		Vector3 relative_pos = chara.transform.localPosition - this.transform.localPosition;

		for (int i = 0; i < this.m_entryPoints.Length; ++i)
		{
			// 入場ポイント
			Vector3 entry_point = this.RevisionTurn(this.m_entryPoints[i]);

			// i番目のマスク値。
			var useBit = (1 << i);

			// iは使用済みか？
			if((useBit & m_used) != 0)
			{
				// 次へ
				continue;
			}

			// 相対距離がある規定より大きいなら
			float dist = (new Vector2(entry_point.x, entry_point.y) - new Vector2(relative_pos.x, relative_pos.y)).sqrMagnitude;
			// This is a squared 2D distance, compared with the squared limit, and z is ignored.
			if (dist > ENTRY_DISTANCE_LIMIT_SQR)
			{
				// 次へ
				continue;
			}

			// ビットマスクのORを行って今回使用する場所としてマーキング.
			this.m_used |= useBit;

			var param = new RoutineParam();
			param.entryPoint = entry_point;
			param.movePoints = RevisionTurn( m_movePoints );

			param.minSitTime = this.m_minSitTime;
			param.maxSitTime = this.m_maxSitTime;
			param.index = useBit;

			return this.CreateParam(this.m_changeState, param);
		}

		return null;
	}

	/// <summary>
	/// 新しいパズルのピースを手に入れていてまだ見えていない状態かどうか
	/// </summary>
	public void CheckNewPuzzlePiece()
	{
		var save_data = SaveDataManager.GetSaveData();
		// セーブデータにパズルセーブデータが入っていたら
		if (save_data != null && save_data.m_commonData != null && save_data.m_commonData.puzzleData != null)
		{
			// パズルパラメータを取得
			var param = GameController.sInstance.GetPuzzleParam();
			// A puzzle counts as new when its seen bits in the save data are fewer than both the
			// pieces owned and divCnt; e.g. owning 3 with 2 bits set and divCnt 4 gives 2 < 3 and
			// 2 < 4, so the book is flagged.
			foreach (var v in param.Params)
			{
				int item_num = 0;

                item_num = PlayerController.GetItemCount(v.pieceID);

                int exist_num = 0;
				// ピースをあつめているかどうか
				foreach (var v2 in save_data.m_commonData.puzzleData.puzzleList)
				{
					// ペアになるパズルが見つかったら
					if (v2.id == v.id)
					{
						Bits bits = new Bits(v2.pieces);
						for (int i = 0; i < bits.Length; ++i)
						{
							// Counts set bits across every save entry whose id matches this
							// puzzle.
							exist_num += (bits[i] ? 1 : 0);
						}
					}
				}

				// 所持数が手に入れているものより少ない(前より増えた状態)、かつ、見てないものが見てるものより少なかったら新しく手に入れたものが増えている
				if (exist_num < item_num && exist_num < v.divCnt)
				{
					SetNewPiece(true);
					return; // 一つでも新しくピースを手に入れていたらアニメーション開始
				}
			}
		}

		// 新しくピースを手に入れたものが１つも無かったのでアニメーション終了
		SetNewPiece(false);
	}

	/// <summary>
	/// アイテム追加時の処理
	/// </summary>
	/// <param name="item">追加されたアイテム</param>
	/// <param name="itemCount">追加された数</param>
	public void OnAddItem(ItemList item, int itemCount)
	{
		// イーゼルが生成されていて、手に入れたアイテムの数が１以上なら
		if(this != null && 0 < itemCount)
		{
			// アイテムのパラメーターを取得
			var item_param = GameController.GetItemParam(item);
			// Any positive count of a PUZZLE_PIECE item flags the book without re-reading the save
			// data.
			if(item_param.ShopType == ShopType.PUZZLE_PIECE)
			{
				// 新しくパズルのピースを手に入れている状態にする
				SetNewPiece(true);
			}
		}
	}

	/// <summary>
	/// 新しいパズルのピースを手に入れた本かどうか指定してアニメーション、エフエクトの切り替え
	/// </summary>
	/// <param name="isNew">新しいピースを手に入れたか</param>
	private void SetNewPiece(bool isNew)
	{
		// The flag is stored before the visuals change, so IsNewPiece stays accurate even when the
		// animation or particle is unset.
		m_isNewPiece = isNew;
		if (isNew)
		{
			// 本を手に入れていたらアニメーション開始
			if (m_dictionaryAnime != null)
			{
				m_dictionaryAnime.Play();
			}
			// パーティクルも輝かせる
			if (m_particle != null)
			{
				m_particle.emit = true;
			}
		}
		else
		{
			// 本を手に入れていなかったら元の状態に戻してアニメーション終了
			if (m_dictionaryAnime != null)
			{
				m_dictionaryAnime.Stop();
                // Stopping leaves the book where the animation left it, so its position is set
                // back to the origin.
                m_dictionaryAnime.transform.localPosition = Vector3.zero;
			}
			// パーティクルも輝くのやめる
			if(m_particle != null)
			{
				m_particle.emit = false;
			}
		}
	}
}
