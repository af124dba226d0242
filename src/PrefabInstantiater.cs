/*
 * Spawns one character per accessory id in the sales lists, Head ids first and then BodyUp ids.
 * Each character is dressed in its accessory and placed on a staggered grid under m_WaitBox. Every
 * created character's accessory manager is kept in m_Accessories, and Update calls ReqVisible on
 * each of them about once a second.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrefabInstantiater : MonoBehaviour
{
	private	const int				DIAMOND_SIZE = 9;
	
	private	const int				X_SIZE = 4;
	private	const int				Y_SIZE = 2;
	private	const int				X_LIMIT = 20;
	
	private	const int				Y_OFFSET = 1;

	[SerializeField]
	private GameObject				m_CharacterPrefab;

	[SerializeField]
	private Transform				m_WaitBox;

	private float					m_OneSecTimer = 0.0f;

	[SerializeField]
	private List<CharacterAccessoryManager> m_Accessories = new List<CharacterAccessoryManager>();

	void Awake()
	{
		// The square root of 9 is 3, so columns are 12 units apart and rows are 6 units apart.
		float x_diff = Mathf.Sqrt( DIAMOND_SIZE ) * X_SIZE;
		float y_diff = Mathf.Sqrt( DIAMOND_SIZE ) * Y_SIZE;

		float x = 0.0f;
		float y = 0.0f;
		float z = 0.0f;

		// x and y are not reset between the Head and BodyUp loops, so BodyUp items continue on the
		// row where the Head items stopped.
		foreach( string id in EL_Singleton<AccessoryManager>.GetInstance().m_SalesList.Head )
		{
			WearAccessoryInfo data = (WearAccessoryInfo)EL_Singleton<AccessoryManager>.GetInstance().Head[id].asset;

			Vector3 pos = Vector3.zero;
			// Odd rows shift right by half a column. After 20 items, x wraps to 0 and y becomes 1,
			// so the 21st item lands at (6, 6, 0).
			if( y % 2 == 0 )
			{
				pos = new Vector3( x * x_diff, y * y_diff, z );
			} else {
				pos = new Vector3( x * x_diff + x_diff / 2, y * y_diff, z );
			}
			x += 1;
			if( x == X_LIMIT )
			{
				x = 0;
				y += 1;
			}
			
			Character character = _CreateCat( pos );
			SetAccessory( character, character.GetComponent<CharacterAccessoryManager>(), data.ToItemList() );

			// インスタンス時に遅いものはアニメーションを同期させる
			character.animeManager.SyncAccessoryAnime(false);
		}

		foreach( string id in EL_Singleton<AccessoryManager>.GetInstance().m_SalesList.BodyUp )
		{
			WearAccessoryInfo data = (WearAccessoryInfo)EL_Singleton<AccessoryManager>.GetInstance().BodyUp[id].asset;

			Vector3 pos = Vector3.zero;
			if( y % 2 == 0 )
			{
				pos = new Vector3( x * x_diff, y * y_diff, z );
			} else {
				pos = new Vector3( x * x_diff + x_diff / 2, y * y_diff, z );
			}
			x += 1;
			if( x == X_LIMIT )
			{
				x = 0;
				y += 1;
			}
			
			Character character = _CreateCat( pos );
			SetAccessory( character, character.GetComponent<CharacterAccessoryManager>(), data.ToItemList() );
			// インスタンス時に遅いものはアニメーションを同期させる
			character.animeManager.SyncAccessoryAnime(false);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		m_OneSecTimer += Time.deltaTime;
		// The timer is set to 0 rather than reduced by 1, so any time past the second is dropped
		// and each interval runs slightly over one second.
		if( m_OneSecTimer > 1.0f )
		{
			m_OneSecTimer = 0;
			foreach(CharacterAccessoryManager accessoryManager in m_Accessories)
			{
				accessoryManager.ReqVisible();
			}
		}
	}
	
	/// <summary>
	/// Without an id, the character gets the result of _CreateNewCharacterID, which is 0 on every
	/// call.
	/// </summary>
	private Character _CreateCat( Vector3 pos, int id = -1 )
	{
		GameObject obj = Instantiate( m_CharacterPrefab );
		
		obj.transform.parent = m_WaitBox;
		
		Character character = obj.GetComponent<Character>();
		{
			// Position is assigned after parenting, so pos is local to m_WaitBox.
			character.transform.localPosition = pos;
			
			character.m_NId = ( ( id != -1 ? id: _CreateNewCharacterID() ) );
			
			character.m_NName = string.Empty;

			// アクセサリマネージャーを保持しておく ( 遅延同期をするかもしれない )
			m_Accessories.Add( character.GetComponent<CharacterAccessoryManager>() );
		}

		return character;
	}

	public void SetAccessory( Character chara, CharacterAccessoryManager accessoryManager, ItemList accessory )
	{
		// Only the accessory manager and the item's name string are used; chara is not read.
		accessoryManager.SetWearAccessory( accessory.ToString(), true, null );
	}

	private int _CreateNewCharacterID()
	{
		return 0;
	}
}
