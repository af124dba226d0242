/*
 * At Awake, turns on only the object for the current language and turns off the other assigned
 * language objects. It remembers the shown object in CurrentLanguageObject.
 */
using UnityEngine;

/// <summary>
/// 言語によりオブジェクトのオン、オフを切り替えるスクリプト
/// </summary>
public class LanguageSwitch : MonoBehaviour
{
	[SerializeField] GameObject ObjectJP;       // 日本語
	[SerializeField] GameObject ObjectEN;       // 英語
    [SerializeField] GameObject ObjectCN;       // 簡体字
	[SerializeField] GameObject ObjectKR;		// 韓国語
	[SerializeField] GameObject ObjectTW;		// 繁体字
	
	[HideInInspector] private GameObject CurrentLanguageObject;


#region MonoBehaviour method

	// Use this for initialization
	private void Awake()
	{

		GameObject[] LangaugeObjects = new GameObject[]
		{
			ObjectJP , ObjectEN , ObjectKR , ObjectCN , ObjectTW
		};
		
		// Indices follow the array order: 0 JP, 1 EN, 2 KR, 3 CN, 4 TW. A value outside 0–4 hides
		// every assigned object and leaves CurrentLanguageObject null.
		int currentLanguage = (int)Property.LanguageIndex;

		for(int i=0; i<LangaugeObjects.Length; i++)
		{
			if(LangaugeObjects[i] == null)
			{
				continue;
			}
			
			//表示対象を切り替え
			LangaugeObjects[i].SetActive(i == currentLanguage);
			
			//表示対象のオブジェクトを取得
			if(i == currentLanguage)
			{
				this.CurrentLanguageObject = LangaugeObjects[i];
			}
		}
	}
	
#endregion
}
