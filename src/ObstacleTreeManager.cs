/*
 * Animates a tree obstacle through chopping, falling and fading, each run from Update under its
 * own flag. SetChopAction starts a side-to-side shear that shrinks with each swing.
 * SetFallsDownAction starts a tip-over that speeds up as it goes. When the fall completes, it
 * clears the map cell, spawns experience stars, plays the timber pickup and schedules a fade that
 * destroys the object. DestroyReserve grants the timber beforehand and stores the pair that the
 * end of the fall reads. Chop and fall share m_AttenuationVal, so the setter called last decides
 * its value.
 */
using UnityEngine;
using System.Collections;

public class ObstacleTreeManager : MonoBehaviour
{
	public TreeManager m_TreeManager;

	public exSprite m_Root;
	public exSprite m_Shadow;
	public exSprite m_ThisSprite;



	public ParticleEmitter m_CloudOfDustForward;
	public ParticleEmitter m_CloudOfDustBack;

	public GameObject m_StarSpawnPoint;

    // 自動取得アニメーション
    public ExplorerTimber m_ExplorerTimberPrefab;
    /// <summary>
    /// Assigned only in DestroyReserve; the end of the fall reads its count to decide whether to
    /// play the pickup animation.
    /// </summary>
    private Pair<ItemList, int> m_Timber;

	// 伐採用
	private bool m_ChopAnimaFlag = false;
	private float m_ChopAnimaDeltaTime;
	private float m_ToShear;
	private float m_TurnVal;
	private float m_AttenuationVal;

	// 倒される用
	private bool m_FallsDownAnimaFlag = false;
	private float m_FallsDownAnimaDeltaTime;
	private float m_ToAngle;

	// 消える用
	private bool m_AlphaFlag = false;

	/////////////////////////////////////////////

	// 揺れるやつ
	public int m_NecessaryAxCount = 1;

	private float m_ShakeRate = 10f;

	private bool m_RightFlag = false;

	private float m_ShakeDeltaTime;
	private Vector2 m_ShakeFromShear;
	private Vector2 m_ShakeToShear; 

	/////////////////////////////////////////////
	void Start()
	{
		m_ShakeRate = 10f;
	}


    public void DestroyReserve()
    {
        if ( m_TreeManager != null )
        {
            // 点滅予約を消す
            m_TreeManager.DestroyRegrowSign();
        }

        MapController.sInstance.SetObjectType(GetComponent<ObjectManager>().m_Coord, 1, -1004, GetComponent<ObjectManager>(), string.Empty, ItemList.NONE, false);
        // 木こり用に取得データ設定
        if (FunctionController.I.IsFunctionUnlocked(FunctionType.EXPLORER))
        {
            m_Timber = new Pair<ItemList, int>(ItemList.EXPLORERTIMBER, ExplorerParameterSettings.DROP_TIMBER_COUNT);
            if (m_Timber.Value > 0)
            {
                // Timber is credited to the player here; the pickup animation after the fall only
                // shows it.
                PlayerController.AddItemCount(m_Timber.Key, m_Timber.Value);
            }
        }
    }

    void Update()
	{

		if (m_ChopAnimaFlag)
		{
			ChopAction();

			// Clamping lets the equality test below end the swing even after a long frame; at 60
			// fps one frame adds about 1.67, so each swing finishes in a single frame.
			if(m_ChopAnimaDeltaTime > 1.0f)
			{
				m_ChopAnimaDeltaTime = 1.0f;
			}

			if(m_ChopAnimaDeltaTime == 1.0f)
			{
				m_ChopAnimaDeltaTime = 0.0f;

				// Each finished swing flips direction and shrinks the target by 0.9: 0.02, 0.018,
				// 0.0162 and so on, falling under 0.01 after the seventh swing, which ends the
				// chop with the shear set to zero.
				m_TurnVal *= -1;
				m_ToShear *= m_AttenuationVal;

				if(m_ToShear < 0.01f)
				{
					m_ChopAnimaFlag = false;
					m_ThisSprite.shear = new Vector2(0, 0);
				}
			}
		}


		if(m_FallsDownAnimaFlag)
		{
			// FallsDownAction raises the step scale by 10% every frame, so the fall starts slowly
			// and speeds up; dust starts emitting past 0.1 and its objects are enabled past 0.6.
			m_FallsDownAnimaDeltaTime += Time.deltaTime * m_AttenuationVal;

			if(m_FallsDownAnimaDeltaTime > 0.1f && !m_CloudOfDustForward.emit)
			{
				m_CloudOfDustForward.emit = true;
				m_CloudOfDustBack.emit = true;
			}

			if(m_FallsDownAnimaDeltaTime > 0.6f)
			{
				m_CloudOfDustForward.gameObject.SetActive(true);
				m_CloudOfDustBack.gameObject.SetActive(true);
			}

			if(m_FallsDownAnimaDeltaTime > 1.0f)
			{
				m_FallsDownAnimaDeltaTime = 1.0f;
			}
		
			FallsDownAction();

			if(m_FallsDownAnimaDeltaTime == 1.0f)
			{
				m_FallsDownAnimaDeltaTime = 0.0f;
				m_FallsDownAnimaFlag = false;

				StartCoroutine(CreateExpStar());

				m_CloudOfDustForward.emit = false;
				m_CloudOfDustBack.emit = false;
				
				Vector2Int coord = Vector2Int.minValue;
                ObjectManager objManager = GetComponent<ObjectManager>();
				if (objManager != null) {
					coord = objManager.m_Coord;
					MapController.sInstance.SetObjectType(coord, 1, -1, objManager, string.Empty, ItemList.NONE, false);
				}
            
                // 木こり機能が有効な場合かつ、木材の取得数がある場合のみ、取得アニメーションを開始する
                if ( FunctionController.I.IsFunctionUnlocked(FunctionType.EXPLORER) && m_Timber.Value > 0)
                {
                    StartCoroutine(_AutoGetTimberAnimation(m_Timber));
                }

				// 自分自身のDestroyは最後に
				StartCoroutine(Destroy());
			}
		}



		if(m_AlphaFlag)
		{
			AlphaAttenuation();
		}
	}

	public void SetChopAction()
	{
		m_ChopAnimaDeltaTime = 0.0f;
		m_ToShear = 0.02f;
		m_TurnVal = 1.0f;
		m_AttenuationVal = 0.9f;
		m_ChopAnimaFlag = true;
	}

	void ChopAction()
	{
		m_ChopAnimaDeltaTime += Time.deltaTime * 100.0f;

		m_ThisSprite.shear = new Vector2(Mathf.Lerp(m_ThisSprite.shear.x, m_ToShear*m_TurnVal, m_ChopAnimaDeltaTime), m_ThisSprite.shear.y);
	}

	public void SetFallsDownAction(bool oppositeFlag)
	{
		m_FallsDownAnimaFlag = true;
		m_AttenuationVal = 0.05f;
		if(oppositeFlag)
		{
			m_ToAngle = 80.0f;
		}
		else
		{
			m_ToAngle = -80.0f;
		}
	}

	void FallsDownAction()
	{
		m_ThisSprite.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(m_ThisSprite.transform.localRotation.z, m_ToAngle, m_FallsDownAnimaDeltaTime));
		// Root and shadow are held at zero world rotation every frame so only the sprite tips
		// over.
		m_Root.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
		m_Shadow.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);

		m_AttenuationVal *= 1.1f;
	}

	void AlphaAttenuation()
	{
		// Alpha moves 10% of the way to zero per frame, falling under 0.01 after 44 frames. Root
		// and shadow are computed from this sprite's already lowered colour, so from alpha 1 the
		// sprite gets 0.9 and they get 0.81.
		m_ThisSprite.color = new Color(m_ThisSprite.color.r, m_ThisSprite.color.g, m_ThisSprite.color.b, Mathf.Lerp(m_ThisSprite.color.a, 0.0f, 0.1f));
		m_Root.color = new Color(m_ThisSprite.color.r, m_ThisSprite.color.g, m_ThisSprite.color.b, Mathf.Lerp(m_ThisSprite.color.a, 0.0f, 0.1f));
		m_Shadow.color =new Color(m_ThisSprite.color.r, m_ThisSprite.color.g, m_ThisSprite.color.b, Mathf.Lerp(m_ThisSprite.color.a, 0.0f, 0.1f));

		if(m_ThisSprite.color.a < 0.01f)
		{
			Destroy(gameObject);
		}
	}

	IEnumerator CreateExpStar()
	{
		for(int i = 0; i < 5; i++)
		{
			// Five stars, 0.1 s apart, the last one 0.5 s after the fall ends.
			yield return new WaitForSeconds(0.1f);
			GameController.CreateExpStar(m_StarSpawnPoint, ItemList.TREE1);
		}
	}

	IEnumerator Destroy()
	{
		yield return new WaitForSeconds(1.0f);
		m_AlphaFlag = true;
	}


	void ShakeAnimation()
	{
		m_ThisSprite.shear = new Vector2(Vector2.Lerp(m_ShakeFromShear, m_ShakeToShear, m_ShakeDeltaTime).x, Vector2.Lerp(m_ShakeFromShear, m_ShakeToShear, m_ShakeDeltaTime).y);
	}

    private IEnumerator _AutoGetTimberAnimation(Pair<ItemList, int> timber)
    {
        // Places the effect at the tree with unit scale and passes it the item and count; the
        // coroutine grants nothing itself and ends 0.2 s later.
        var anima = Instantiate<ExplorerTimber>(m_ExplorerTimberPrefab);
        anima.transform.position = transform.position;
        anima.transform.localScale = Vector3.one;
        anima.gameObject.SetActive(true);

        anima.SetItem(timber.Key, timber.Value);
        anima.StartToShutterAnimation(timber);

        yield return new WaitForSeconds(0.2f);

        yield break;
    }


}
