using UnityEngine;

/// <summary>
/// The popup over a fruit tree waiting for water (Tutorial.PopupType.TREE): a tap on its watering can
/// ("WateringCan") starts the tree growing and the popup goes; a close without watering tells the tutorials.
/// </summary>
public class TreePopup : Popup
{
	private TreeManager m_Tree;

	public void Open(TreeManager tree)
	{
		m_Tree = tree;
		OpenByWorldPosition(tree.transform.position, true);
		TutorialController.OnPopUpOpen(Tutorial.PopupType.TREE, tree.name);
	}

	public void ButtonPressed(ButtonManager button)
	{
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PopUpTap);
		TutorialController.OnTapPopupItem(button.name);
	}

	public void ButtonReleased(ButtonManager button)
	{
		TreeManager tree = m_Tree;
		m_Tree = null;
		base.Close();
		if (tree != null && tree.m_State == TreeManager.TreeState.WAIT)
		{
			tree.SetGrowStart();
		}
	}

	public override void Close()
	{
		m_Tree = null;
		base.Close();
		TutorialController.OnPopUpClose(Tutorial.PopupType.TREE);
	}
}
