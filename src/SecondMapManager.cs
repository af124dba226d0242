/*
 * Animates the second island's materials. Initialize finds the field, park, low waterfall and wave
 * meshes by path, caches their shared materials and gives them one shader. After that, Update
 * scrolls the river and wave textures every frame. SetFieldTexture and SetParkTexture use the same
 * cached materials, so Initialize must run first. Because these are shared materials, changes
 * reach every renderer that uses them.
 */
using UnityEngine;

public class SecondMapManager:MonoBehaviour
{
	#region Textureおよび変数Name

	private readonly string TRANS_FIELD				= "drarivan_Island2/Tile/Mesh_field";
	private readonly string TRANS_PARK				= "drarivan_Island2/center/Mesh_park";
	private readonly string TRANS_WATER_FALL_LOW	= "drarivan_Island2/WaterfallAll/Mesh_waterFallLow";
	private readonly string TRANS_WATER_FALL_HIGH	= "drarivan_Island2/WaterfallAll/Mesh_waterFallHigh";
	private readonly string TRANS_WAVE 				= "drarivan_Island2/wave/Mesh_wave";
	
	#endregion

	#region 変数

	Transform m_field;
	Transform m_park;
	Transform m_waterFallLow;
	Transform m_waterFallHigh;
	Transform m_wave;

	Material  m_fieldMat;
	Material  m_parkMat;
	Material  m_riverMat;
	Material  m_waveMat;

	//波
	float m_waveY;
	Vector2 m_riverOffset = BASE_RIVER_OFFSET;
	Vector2 m_waveOffset = new Vector2(0.8f,0);
	bool isAdd;

	static readonly Vector2 BASE_RIVER_OFFSET = new Vector2(0.875f,0);
	#endregion

	/// <summary>
	/// 初期化関数
	/// </summary>
	public void Initialize()
	{
		m_field 		= gameObject.transform.FindChild( TRANS_FIELD			 );
		m_park			= gameObject.transform.FindChild( TRANS_PARK			 );
		m_waterFallLow 	= gameObject.transform.FindChild( TRANS_WATER_FALL_LOW	 );
		m_waterFallHigh = gameObject.transform.FindChild( TRANS_WATER_FALL_HIGH	 );
		m_wave			= gameObject.transform.FindChild( TRANS_WAVE			 );

		if(m_field 		 != null) m_fieldMat  = m_field.				GetComponent<Renderer>().sharedMaterial;
		if(m_park 		 != null) m_parkMat   = m_park.				GetComponent<Renderer>().sharedMaterial;
		if(m_waterFallLow!= null) m_riverMat  = m_waterFallLow.		GetComponent<Renderer>().sharedMaterial;
		if(m_wave   	 != null) m_waveMat   = m_wave.				GetComponent<Renderer>().sharedMaterial;

		var shader = Shader.Find("Custom/MapModel alpha");
		m_fieldMat.shader = shader;
		m_parkMat.shader = shader;
		m_riverMat.shader = shader;
		m_waveMat.shader = shader;
	}

	/// <summary>
	/// Texture をセットします
	/// </summary>
	/// <param name="_tex">_tex.</param>
	public void SetFieldTexture(Texture2D _tex)
	{
		m_fieldMat.mainTexture = _tex;
		m_riverMat.mainTexture = _tex;
		m_waveMat .mainTexture = _tex;
	}

	/// <summary>
	/// Set the park texture.
	/// </summary>
	/// <param name="_tex">_tex.</param>
	public void SetParkTexture(Texture2D _tex)
	{
		m_parkMat.mainTexture = _tex;
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		UpdateRiverAnime();
		UpdateWaveAnime();
	}

	/// <summary>
	/// 川が流れる
	/// </summary>
	void UpdateRiverAnime()
	{
		if(m_riverMat != null)
		{
			// Moves 0.001 per frame and jumps back to 0.875 once past 1, so the river loops about
			// every 125 frames.
			m_riverOffset += Vector2.right * 0.001f;
			
			if(m_riverOffset.x > 1) m_riverOffset = BASE_RIVER_OFFSET;
			m_riverMat.mainTextureOffset = m_riverOffset;
		}
	}

	/// <summary>
	/// 波寄せ
	/// </summary>
	void UpdateWaveAnime()
	{
		if(m_waveMat != null)
		{
			float Const = 0.0174532925f;
			
			// The vertical offset stays at 0.015 while the sine is zero or negative, and falls to
			// 0 as the sine reaches 1.
			float yoffset = 0.0150f - Mathf.Max(0 ,Mathf.Sin(m_waveY)) * 0.0150f;
			// The horizontal offset creeps by 0.001 per frame and drops by 0.25 rather than
			// passing 1, so 0.9995 becomes 0.7505.
			if((m_waveOffset.x + 0.001f) > 1)
			{
				m_waveOffset = new Vector2(m_waveOffset.x - (0.25f) + 0.001f,yoffset);
			}else{
				m_waveOffset = new Vector2(m_waveOffset.x + 0.001f,yoffset);
			}
			m_waveMat.mainTextureOffset = m_waveOffset;
			
			m_waveY += Const;
			
			// The phase grows by Const each frame. On reaching PI + 5·Const it drops by PI +
			// 10·Const, landing near −5·Const, where the sine is negative.
			if(m_waveY >= (Mathf.PI + Const * 5))
			{
				m_waveY -= (Mathf.PI + Const * 10);
			}
		}
	}
}
