/*
 * Handles harvesting a fruit. When the inventory accepts the grown item, it counts the mission,
 * plays a pickup effect over the UI, and may grant experience and an upgrade-event bonus. A
 * special pear texture also puts a pear straight into the inventory and starts a coroutine effect.
 * Start caches the parent's TreeManager, which only the pear branch uses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FruitManager : MonoBehaviour {
	//成長するアイテム
	[EnumPropertyAttribute("ItemList")]
	public ItemListProperty m_GrowItem;
	//収穫するアイテム
	public GameObject m_GetItem;
	//ふにゃっしー演出プレハブ
	public PearFunassyi m_PearFunassyiPrefab;
	private TreeManager tree;

	private void Start()
	{
		tree = transform.parent.GetComponent<TreeManager> ();
	}

	public void FruitCut()
	{
		// Everything below runs only when AddItemCount returns true; otherwise the fruit stays
		// active and can be cut again.
		if (PlayerController.AddItemCount((ItemList)m_GrowItem)) {
			MissionController.I.AddCount(MissionType.TREE, 1, (ItemList)m_GrowItem);
			var itemList = GameController.sInstance.m_ItemList;
			
			//演出
			GameObject getItemAnimation = Instantiate( m_GetItem );
			getItemAnimation.transform.parent = UIController.sInstance.m_ShutterIcon;
			// The fruit's world position is turned into screen pixels by the main camera, then
			// back into world space by the UI camera, so the effect appears over the fruit on the
			// UI layer.
			var screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(transform.position);
			getItemAnimation.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
			//Z軸だけデフォルトの値にポジションを戻す
			getItemAnimation.transform.localPosition = new Vector3(getItemAnimation.transform.localPosition.x,getItemAnimation.transform.localPosition.y, 1);
			
			getItemAnimation.GetComponent<UIGetItemAnimation>().SetItemSprite( (ItemList)m_GrowItem );
			
			//経験値を獲得する演出
			Transform grow_star = transform.FindChild("ExpStar_0");
			if (grow_star != null) {
				grow_star.GetComponent<ExperienceStar>().m_GrowItem = m_GrowItem;
				grow_star.GetComponent<ExperienceStar>().SetUIStar();
				
				//経験値獲得
				PlayerController.AddExperience(itemList.Param[(int)m_GrowItem].ExperiencePoint);
			}

			//進化素材取得判定
			HandleEvolveEventBonusItem();

			//「ふにゃっしー」を直接インベントリへ
			if (GetComponent<exSprite>().textureName == "pear_fruit_hunassyi") {
				var item = new Pair<ItemList, int>(ItemList.PEARFUNASSYI, 1);
				PlayerController.AddItemCount(item.Key, item.Value);
				PlayerController.AddItemCount(ItemList.PEARFUNASSYITOTAL, item.Value);
				StartCoroutine(_AutoGetPearAnimation(item));
				tree.m_EventFruitCount--;
			}

			GetComponent<BoxCollider>().enabled = false;
			gameObject.SetActive( false );
			
			TutorialController.OnFruitCut((ItemList)m_GrowItem);
		}
	}

	/// <summary>
	/// ふにゃっしー ふにゃっしー自動取得演出
	/// </summary>
	/// <param name="pear">取得したアイテムと個数</param>
	/// <returns>演出Enumerator</returns>
	private IEnumerator _AutoGetPearAnimation(Pair<ItemList, int> pear)
	{
		// Spawns one effect per item, 0.2 seconds apart.
		for (int i=0 ; i<pear.Value ; i++) {
			//ふにゃっしー演出プレハブのInstance
			var _PearFontText = Instantiate(m_PearFunassyiPrefab) as PearFunassyi;
			// SEの運用
			if(Random.value > 0.9f){
				EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Funassyi01 );
			}else{
				EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Funassyi09 );
			}
			_PearFontText.transform.parent = GameController.sInstance.m_DropEventItemBox.transform;
			_PearFontText.transform.position = transform.position;
			_PearFontText.transform.localScale = Vector3.one;
			_PearFontText.gameObject.SetActive(true);

			// ふにゃっしーの枚数(数字の個数)
			_PearFontText.SetItem(pear.Key, pear.Value);
			_PearFontText.StartToShutterAnimation(pear);
			yield return new WaitForSeconds(0.2f);
		}
		yield return null;
	}

	/// <summary>
	/// 進化子供獲得判定。
	/// </summary>
	private void HandleEvolveEventBonusItem()
	{
		if (!EventController.sInstance.IsUpgradeEvent()) {
			return;
		}
		
		var evolveMaterials = EventController.sInstance.GetUpgradeEventItems();
		if (evolveMaterials.Count == 0) {
			Debug.LogError("evolveMaterials.Count=" + evolveMaterials.Count);
			return;
		}
		
		var evolveMaterial = evolveMaterials[0];

		var growParam = ItemFunction.GetItem((ItemList)m_GrowItem);
		if (growParam == null) {
			Debug.LogError("growParam is null, m_GrowItem="+m_GrowItem);
			return;
		}

		var threshold = growParam.WaitTime;
		// The chance grows with the item's WaitTime: 3600 gives 0.1, about a 10% chance, and 36000
		// or more always succeeds because roll never goes above 1.
		var spawnRatio = threshold/36000f;
		var roll = UnityEngine.Random.value;
		
		if (roll > spawnRatio) {
			Debug.Log(string.Format("gain evolve material ratio not enough. t={0}, sr={1}, rr={2}", 
			                        threshold, spawnRatio, roll));
			return;
		}
		
		// A successful roll adds two of the first event material and refreshes the upgrade event
		// UI count.
		PlayerController.AddItemCount(evolveMaterial, 2);
		UpgradeEventUIManager.sInstance.SetCount(true);
	}
}
