// ParadeCarRyuguTurtle の Logic

using System.Collections.Generic;
using UnityEngine;

public class RyuguTurtle : ParadeCarBase
{
	#region SerializeField

	[SerializeField] GameObject		m_frontObj	= null;
	[SerializeField] GameObject		m_backObj	= null;

	[SerializeField] exSpriteAnimation	m_frontSprite	= null;
	[SerializeField] exSpriteAnimation	m_backSprite	= null;

	#endregion	// SerializeField


	#region Member

	bool			flag;
	/// <summary>
	/// Filled by ClearBase with every exSprite under m_frontObj and m_backObj; UpdateSprite writes
	/// the mirrored scale to each entry.
	/// </summary>
	List<exSprite>	m_frontSprites	= new List<exSprite>();
	List<exSprite>	m_backSprites	= new List<exSprite>();

	#endregion	// Member


	/// <summary>
	/// The base clear runs first, then both roots are walked so UpdateSprite has its sprite lists.
	/// </summary>
	public override void ClearBase()
	{
		base.ClearBase();
		GetSprites(m_frontObj.transform, ref m_frontSprites);
		GetSprites(m_backObj.transform, ref m_backSprites);
	}

	/// <summary>
	/// Depth-first walk that adds the root's own exSprite before those of its children, in child
	/// order, so a sprite on the root object is included.
	/// </summary>
	private void GetSprites(Transform _root, ref List<exSprite> _list)
	{
		exSprite spr = _root.GetComponent<exSprite>();
		if(spr != null)
		{
			_list.Add(spr);
		}

		for(int i = 0; i < _root.childCount; i++)
		{
			GetSprites(_root.GetChild(i), ref _list);
		}
	}

	public override void RootSearchAction()
	{
		// 乗り込み
		if(!CheckRideChara())
		{
			return;
		}
	}


	/// <summary>
	/// Mirroring works by sign alone: Right and BackRight get a negative x scale and negated x
	/// offsets, Back and Front positive ones, and any other direction keeps the positive default.
	/// Back-facing directions then show only the back object, front-facing ones only the front
	/// object, and the visible animation plays only while moving.
	/// </summary>
	public override void UpdateSprite()
	{
		bool flip = false;

		Vector2	sprScale	= new Vector2(0.0315f, 0.0315f);

		if(nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.Front)
		{
			sprScale.x	= Mathf.Abs(sprScale.x);
			flip = false;
		}
		if(nowDirection == Character.DIRECTION.BackRight || nowDirection == Character.DIRECTION.Right)
		{
			sprScale.x	= -Mathf.Abs(sprScale.x);
			flip = true;
		}

		foreach(exSprite spr in m_frontSprites)
		{
			spr.scale = sprScale;
		}

		foreach(exSprite spr in m_backSprites)
		{
			spr.scale = sprScale;
		}

		Vector3 frontPos = m_frontObj.transform.localPosition;
		// Taking the absolute value before applying the sign makes repeated calls stable: an x of
		// 0.5 becomes -0.5 when flipped and stays 0.5 otherwise, never toggling per frame.
		m_frontObj.transform.localPosition = new Vector3(Mathf.Abs(frontPos.x) * (flip ? -1 : 1), frontPos.y, frontPos.z);

		Vector3 backPos = m_backObj.transform.localPosition;
		m_backObj.transform.localPosition = new Vector3(Mathf.Abs(backPos.x) * (flip ? -1 : 1), backPos.y, backPos.z);

		// モーション
		if(nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.BackRight)
		{
			m_frontObj.SetActive(false);
			m_backObj.SetActive(true);

			if(IsMoving())
			{
				if(m_frontSprite != null)
				{
					m_frontSprite.Stop();
				}

				if(m_backSprite != null)
				{
					m_backSprite.PlayDefault();
				}
			}
			else
			{
				if(m_backSprite != null)
				{
					m_backSprite.Stop();
				}
			}
		}
		else if(nowDirection == Character.DIRECTION.Front || nowDirection == Character.DIRECTION.Right)
		{
			m_frontObj.SetActive(true);
			m_backObj.SetActive(false);

			if(IsMoving())
			{
				if(m_frontSprite != null)
				{
					m_frontSprite.PlayDefault();
				}

				if(m_backSprite != null)
				{
					m_backSprite.Stop();
				}
			}
			else if(m_frontSprite != null)
			{
				m_frontSprite.Stop();
			}
		}
	}

	/// <summary>
	/// Both branches pick Sit2, so the rider uses the same pose whatever the direction.
	/// </summary>
	public override void UpdateCharaAnime()
	{
		// アニメーションを再生
		if(nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.BackRight)
		{
			charaAnime = CharaAnime.Sit2;
		}
		else
		{
			charaAnime = CharaAnime.Sit2;
		}
	}



	public override void UpdateBase()
	{
	}
}
