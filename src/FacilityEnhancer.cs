using UnityEngine;

/// <summary>
/// The facility enhancer: the building where the player enhances the processing facilities
/// (DialogFacilityEnhance). A gate cat lives in it as its child and works there
/// (CharacterState_Gatenyan_Enhancer: hammering, caring for the plants, sitting), going between the
/// points below (the building's local positions) and waiting the times between the min and max.
///
/// Seam with the island's tap handling (TouchController): a tap on the building calls OnTap().
/// </summary>
public class FacilityEnhancer : MonoBehaviour
{
	[SerializeField]
	private GameObject m_GateNyan_Prefab;
	[SerializeField]
	private Vector3 m_HammerPosition = new Vector3(-1f, 0.5f, 0f);
	[SerializeField]
	private Vector3 m_TurnPosition = new Vector3(0f, 0f, 0f);
	[SerializeField]
	private Vector3 m_FarmCarePosition = new Vector3(1f, 0.5f, 0f);
	[SerializeField]
	private Vector3 m_SitChairPosition = new Vector3(1.5f, 0.8f, 0f);

	public float m_HammerMinTime = 3f;
	public float m_HammerMaxTime = 6f;
	public float m_NextActionWaitMinTime = 1f;
	public float m_NextActionWaitMaxTime = 3f;
	public float m_SitMinTime = 3f;
	public float m_SitMaxTime = 6f;

	public Vector3 HammerPosition { get { return m_HammerPosition; } }
	public Vector3 TurnPosition { get { return m_TurnPosition; } }
	public Vector3 FarmCarePosition { get { return m_FarmCarePosition; } }
	public Vector3 SitChairPosition { get { return m_SitChairPosition; } }

	/// <summary>A point to look at to face left from the hammer, and right from the chair's side.</summary>
	public Vector3 Left { get { return m_HammerPosition + Vector3.left; } }
	public Vector3 Right { get { return m_SitChairPosition + Vector3.right; } }

	void Start()
	{
		if (m_GateNyan_Prefab == null)
		{
			return;
		}
		GameObject obj = Instantiate(m_GateNyan_Prefab);
		Character chara = obj.GetComponent<Character>();
		if (chara != null)
		{
			chara.transform.parent = transform;
			chara.RandomMoveSpped = false;
			chara.transform.localPosition = m_HammerPosition;
			chara.charaColor = ExtendFieldManager.GatenyanColor;
			chara.SetStartState(CharacterState.Gatenyan_Enhancer);
		}
	}

	/// <summary>
	/// A tap on the building opens the list of facilities to enhance.
	/// </summary>
	public void OnTap()
	{
		UIController.OpenDialog("DialogFacilityEnhance");
	}
}
