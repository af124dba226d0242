/*
 * Positions and scales a facility selection button. SetDefaultPos either captures the current
 * transform as the default or takes a slot position and sprite scale from fixed tables by button
 * count, and ResetButtonStyle writes the stored defaults back. Awake must run first, because the
 * layout overload scales the sprites it finds.
 */
using UnityEngine;

public class FacilityButton : MonoBehaviour
{
		[SerializeField]
		public Color DefaultColor;

		[SerializeField]
		public Vector3 m_DefPos;
		private Vector3 m_DefRotation;
		private ItemList m_SetItem;
		private exSpriteBorder m_Frame;
		private exSpriteBorder m_Bg;
		private exSprite m_ItemSprite;
		private Vector3 m_DefScale = Vector3.one;		//デフォサイズ

		//8個あるとき
		private Vector3[] buttonPosition_8 = {
			new Vector3 (-200, 300, 0),
			new Vector3 (-70, 300, 0),
			new Vector3 (60, 300, 0),
			new Vector3 (190, 300, 0),
			new Vector3 (-200, 140, 0),
			new Vector3 (-70, 140, 0),
			new Vector3 (60, 140, 0),
			new Vector3 (190, 140, 0)
		};
		//4個あるとき
		private Vector3[] buttonPosition_4 = {
			new Vector3 (-200, 215, 0),
			new Vector3 (-70, 215, 0),
			new Vector3 (60, 215, 0),
			new Vector3 (190, 215, 0)
		};

		//3個あるとき
		private Vector3[] buttonPosition_3 = {
			new Vector3 (-175, 215, 0),
			new Vector3 (0, 215, 0),
			new Vector3 (175, 215, 0)
		};

		//2個あるとき
		private Vector3[] buttonPosition_2 = {
			new Vector3 (-125, 215, 0),
			new Vector3 (125, 215, 0)
		};

		//1個あるとき
		private Vector3[] buttonPosition_1 = {
			new Vector3 (0, 215, 0),
		};

		//ボタンの大きさ
		private Vector3 buttonScale_8 = new Vector2 (1.5f, 1.5f);
		private Vector3 buttonScale_3 = new Vector2 (2f, 2f);
		private Vector3 buttonScale_2 = new Vector2 (2.3f, 2.3f);

		/// <summary>
		/// Needs an exSpriteBorder on this object and children named "Bg" and "Item".
		/// </summary>
		void Awake ()
		{
				m_Frame = transform.GetComponent<exSpriteBorder> ();
				m_Bg = transform.FindChild ("Bg").GetComponent<exSpriteBorder> ();
				m_ItemSprite = transform.FindChild ("Item").GetComponent<exSprite> ();
		}

		/// <summary>
		/// Stores the transform as it is now, so later ResetButtonStyle calls return the button
		/// here.
		/// </summary>
		public void SetDefaultPos ()
		{
				m_DefPos = transform.localPosition;
				m_DefScale = transform.localScale;
				m_DefRotation = transform.localEulerAngles;
				ResetButtonStyle ();
		}

		public void SetDefaultPos (int allButtonCount, int buttonNum)
		{
		// Example: with 3 buttons, buttonNum 3 returns without touching the transform.
		if (allButtonCount <= buttonNum) {
			return;		// えらーたいおー
		}
		Vector3 pos = default(Vector3);
		Vector2 scale = default(Vector2);
		// Counts 1 to 4 have their own tables and any other count uses the eight-slot one.
		// Example: 3 buttons and buttonNum 1 give (0, 215, 0) at scale 2.
		switch (allButtonCount) {
		case 4:{
			pos = buttonPosition_4 [buttonNum];
			scale = buttonScale_8;
			break;
		}
		case 3:{
			pos = buttonPosition_3[buttonNum];
			scale = buttonScale_3;
			break;
		}
		case 2:{
			pos = buttonPosition_2[buttonNum];
			scale = buttonScale_2;
			break;
		}
		case 1:{
			pos = buttonPosition_1[buttonNum];
			scale = buttonScale_2;
			break;
		}
		default:{
			pos = buttonPosition_8[buttonNum];
			scale = buttonScale_8;
			break;
		}
		}
		// Size comes from the sprite scales, so the transform scale goes back to one instead of
		// stacking on top of them.
		SetDefScale(scale);
		m_DefPos = pos;
				m_DefScale = Vector3.one;
				m_DefRotation = Vector3.zero;
				ResetButtonStyle ();
		}

		public void ResetButtonStyle ()
		{
				//座標の設定
				transform.localPosition = m_DefPos;
				//大きさを設定
				transform.localScale = m_DefScale;
				//回転を設定
				transform.localEulerAngles = m_DefRotation;
		}

		private void SetDefScale (Vector2 buttonScale)
		{
				// All three sprites share one scale, and the icon is set to 70% of the scaled
				// frame, e.g. a 100 by 100 frame at scale 2 gives 140 by 140.
				m_Frame.scale = 
						m_Bg.scale =
						m_ItemSprite.scale = buttonScale;
				ItemIconSprite sprite = m_ItemSprite.GetComponent<ItemIconSprite>();
				if (sprite != null) {
						var size = Vector2.Scale (new Vector2 (m_Frame.width, m_Frame.height), buttonScale) * 0.7f;
						sprite.SetScale (size);
				}
		}

		//タッチ時の挙動
		public void ButtonSelect ()
		{
				GetComponent<Animation> ().Play ("ButtonSelect");
				// A press moves the button 5 units along negative z from its default and a release
				// leaves it 3 units off, so only ResetButtonStyle restores m_DefPos exactly.
				transform.localPosition = m_DefPos + new Vector3 (0, 0, -5);
		}

		//タッチ解除時の挙動
		public void ButtonUnSelect ()
		{
				GetComponent<Animation> ().Play ("ButtonUnSelect");
				transform.localPosition = m_DefPos + new Vector3 (0, 0, -3);
		}

		//Setしたアイテムをセットしてください
		public void SetItem (ItemList item)
		{
				m_SetItem = item;
		}

		//セットしたアイテムを返します。
		public ItemList GetItem ()
		{
				return m_SetItem;
		}
}
