/*
 * Debug hit testing on a MonoBehaviour: GetHitObject casts a ray from m_camera through the mouse
 * position. The info helpers describe a hit object by its nearest DialogBase, ObjectManager and
 * DecopartsManager, found on the object itself or its parents, as short "key=value;" strings.
 */
using UnityEngine;
using ExploreAction;

public class DebugHittest : MonoBehaviour 
{
	public Camera m_camera;											// ヒットテスト用カメラ
	public float	m_LogBorderBottom = 0;									// デバッグログのボーダー ： 下限Y座標(ピクセル)
	
	public bool		m_CheckCollider = true;									// コリジョンチェックするか

	/// <summary>
	/// Returns false without touching hit when no camera is set; otherwise hit receives the first
	/// collider that Physics.Raycast finds along a ray of unlimited length.
	/// </summary>
	private bool GetHitObject ( ref RaycastHit hit ) 
	{
		if (m_camera == null)
		{
			return false;
		}

		Ray ray = m_camera.ScreenPointToRay (Input.mousePosition);
		if (Physics.Raycast (ray, out hit))
		{
			return true;
		}
		return false;
	}
	
	private void OnGUI()
	{
	}
	
	private string GetUIInfo(GameObject target)
	{
		if (target == null)
		{
			return string.Empty;
		}

		// With true, GetComponentsInParent also searches the object itself and inactive parents,
		// and element 0 is the nearest match.
		DialogBase[] dialogBase = target.GetComponentsInParent<DialogBase>(true);
		DialogBase dialog = null;
		if (dialogBase.Length > 0)
		{
			dialog = dialogBase[0];
		}

		string outInfo = string.Empty;
		if (dialog)
		{
			outInfo = outInfo + "Dlg:";
			outInfo = outInfo + "Script=" + dialog;
			outInfo = outInfo + "; ";
		}

		return outInfo;
	}
	
	private string GetBuildingInfo(GameObject target)
	{
		if (target == null)
		{
			return string.Empty;
		}
		
		// The same nearest-first lookup runs for both manager types, and each section of the
		// output is left out when its component is absent.
		ObjectManager[] objBase = target.GetComponentsInParent<ObjectManager>(true);
		ObjectManager obj = null;
		if (objBase.Length > 0)
		{
			obj = objBase[0];
		}

		DecopartsManager[] decoPartsBase = target.GetComponentsInParent<DecopartsManager>(true);
		DecopartsManager decoParts = null;
		if (decoPartsBase.Length > 0)
		{
			decoParts = decoPartsBase[0];
		}

		string outInfo = string.Empty;

		if (obj)
		{
			outInfo = outInfo + "Obj:";
			outInfo = outInfo + "Cd=" + obj.m_Coord.x + "_" + obj.m_Coord.y;
			outInfo = outInfo + ", ";
			outInfo = outInfo + "Enum=" + obj.m_ObjectType;
			outInfo = outInfo + "(" + obj.m_Item.ToString() + ")";
			outInfo = outInfo + ", ";
			outInfo = outInfo + "ObjID=" + ItemFunction.GetItemObjectID(obj.m_Item);
			outInfo = outInfo + ", ";
			outInfo = outInfo + "Name=" + obj.gameObject.name;
			outInfo = outInfo + "; ";
		}
		
		if (decoParts)
		{
			outInfo = outInfo + "Deco:";
			outInfo = outInfo + "Name=" + decoParts.gameObject.name;
			outInfo = outInfo + "; ";
		}
		
		return outInfo;
	}
}
