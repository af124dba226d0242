/*
 * Drives one car of a star-themed parade. It mirrors and swaps the front and back display objects
 * by facing direction, and while the car moves it turns on a particle emitter, tilts it and pushes
 * its particles sideways. Awake caches the emitter and animator from the particle object, so
 * UpdateBase relies on Awake having run first and on particle carrying both components. Each
 * UpdateBase call also compares the car's local position with startPos to choose between a
 * standing shadow object and the per-part shadow list. Directions not named in the switches leave
 * the front and back objects as they were and give no sideways force.
 */
using UnityEngine;
using System.Collections.Generic;

//固定アニメ（前後にゆらゆらしながら移動）のクラス
public class ParadeStarShooting : ParadeCarBase
{
		
	[SerializeField]
	private GameObject m_frontObj;
	[SerializeField]
	private GameObject m_backObj;
	[SerializeField]
	public GameObject particle;

	[SerializeField]
	GameObject m_NonActiveShadows;

	[SerializeField]
	List<GameObject> m_Shadows;
	

	ParticleEmitter particleEmitter;
	ParticleAnimator particleAnimator;

	//============================================================
	/**
	* 初期化
	* param none
	* return none
	*/
	//============================================================
	public void Awake()
	{
		particleEmitter = particle.GetComponent<ParticleEmitter>();
		particleAnimator = particle.GetComponent<ParticleAnimator>();
	}

	//============================================================
	/**
	* 子情報から使用パーツを特定、乗せたいキャラを乗せて座標・向きをセットする
	* param none
	* return none
	*/
	//============================================================
	public override void RootSearchAction()
	{
		//乗せるキャラ情報を決める
		if (!base.CheckRideChara())
		{
			return;
		}
	}

	/// <summary>
	/// Walks _root and every descendant depth-first, appending each exSprite it finds, parent
	/// before children; _list is appended to and is never cleared here.
	/// </summary>
	private void GetSprites(Transform _root,ref List<exSprite> _list)
	{
		exSprite tsprite = _root.GetComponent<exSprite>();
		
		if(tsprite != null)
		{
			_list.Add(tsprite);
		}
		
		for(int i = 0;i < _root.childCount;i++)
		{
			Transform trans = _root.GetChild(i);
			GetSprites(trans,ref _list);
		}
		
	}
	
	//============================================================
	/**
	* スプライトの表示切り替え
	* param none
	* return none
	*/
	//============================================================
	public override void UpdateSprite()
	{

		// reverse is true for every direction except Back and Left. The x offsets below keep their
		// magnitude and take sign -1 when reverse is true, +1 otherwise; for example a front x of
		// 0.5 becomes -0.5 facing Right and stays 0.5 facing Left.
		bool reverse = 
			nowDirection != Character.DIRECTION.Back && 
			nowDirection != Character.DIRECTION.Left;

		// 座標が反転するので戻す
		Vector3 frontPos = m_frontObj.transform.localPosition;
		m_frontObj.transform.localPosition = new Vector3(
			Mathf.Abs(frontPos.x) * ( (reverse) ? -1 : 1 ),
			frontPos.y,
			frontPos.z
			);

		// 座標が反転するので戻す
		Vector3 backPos = m_backObj.transform.localPosition;
		m_backObj.transform.localPosition = new Vector3(
			Mathf.Abs(backPos.x) * ( (reverse) ? -1 : 1 ),
			backPos.y,
			backPos.z
			);
	

		// Side views show only the front object, and rear views show only the back object.
		switch(nowDirection)
		{
		case Character.DIRECTION.Left:
		case Character.DIRECTION.Right:
			// 横向きは自分が使う
			m_frontObj.SetActive(true);
			
			m_backObj.SetActive(false);
			
			break;
		case Character.DIRECTION.Back:
		case Character.DIRECTION.BackRight:
			// スライドするので後ろを使う
			m_frontObj.SetActive(false);

			m_backObj.SetActive(true);
			break;
		}
	}
	
	//============================================================
	/**
	* キャラのアニメタイプ更新
	* param none
	* return none
	*/
	//============================================================
	public override void UpdateCharaAnime()
	{
		// charaAnime is only set while moving; when stopped, the value is left as it was.
		if(base.IsMoving())
		{
			charaAnime = CharaAnime.Wait;
		}
	}

	public override void UpdateBase()
	{
		// moveX stays 0 when stopped or when facing a direction not listed below, so the sideways
		// particle force is cleared in those cases.
		float moveX = 0;

		if(base.IsMoving())
		{
			float tmpz = particle.transform.localRotation.z;

			// Left and Back push particles toward negative x, and Right and BackRight toward
			// positive x; each facing also gets its own z tilt for the emitter.
			switch(nowDirection)
			{
			case Character.DIRECTION.Left:
				tmpz		= -75;
				moveX		= -3;
			break;

			case Character.DIRECTION.Right:
				tmpz		= 75;
				moveX		= 3;
			break;

			case Character.DIRECTION.Back:
				tmpz		= 255;
				moveX		= -3;
			break;

			case Character.DIRECTION.BackRight:
				tmpz		= -255;
				moveX		= 3;
			break;
			}

			// z角度は行動した時に調整
			particle.transform.localRotation =
				Quaternion.Euler(new Vector3(
					particle.transform.localRotation.x,
					particle.transform.localRotation.y,
					tmpz)
				);

			particleEmitter.emit = true;
		}
		else
		{
			particleEmitter.emit = false;
		}

		// Only the x component of the force is replaced; y and z keep their current values.
		particleAnimator.force = new Vector3(
			moveX,
			particleAnimator.force.y,
			particleAnimator.force.z
			);

		//移動していなければ、影を付ける
		if(startPos.x == this.transform.localPosition.x && startPos.y == this.transform.localPosition.y)
		{
			// x and y are compared exactly with startPos and z is ignored, so any movement at all
			// switches from the standing shadow to the per-part shadows.
			m_NonActiveShadows.SetActive(true);
			
			//子構造から影を取ってきた物を探してきて、falseにする
			for (int i = 0; i < m_Shadows.Count; i++)
			{
				m_Shadows[i].SetActive(false);
			}
		}
		else
		{
			m_NonActiveShadows.SetActive(false);
			
			//子構造から影を取ってきた物を探してきて、trueにする
			for (int i = 0; i < m_Shadows.Count; i++)
			{
				m_Shadows[i].SetActive(true);
			}
		}
		
	}
}
