// The island scene's parts for the second island's customer book (the book on the island and its dialogs), the crop
// icon the explorer's timber flies to the storage with, and the star rock's present dialog.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>Where the customer book stands on the second island (its manager's place, which the tutorial points at).</summary>
		private static readonly Vector3 CUSTOMER_BOOK_POSITION = new Vector3(-30f, -3f, -3f);

		/// <summary>
		/// The second island's customer book: the book on the island (CustomerBookGameObject on the manager's object, its
		/// look tapped to open the book), the book's dialog (Resources/Dialog/DialogCustomerBook: a photo button for
		/// each customer of the book's table, named by its CUSTOMER_ID), a customer's page (DialogCustomerBookDetail,
		/// with its comment in "Comment") and the dialog of a rank's reward (DialogCustomerBookAchieveAccept, with the
		/// parts it finds by name).
		/// </summary>
		private static void AddCustomerBook(CustomerBookManager manager, GameObject prefabs)
		{
			manager.transform.position = CUSTOMER_BOOK_POSITION;
			CustomerBookGameObject book = manager.gameObject.AddComponent<CustomerBookGameObject>();
			book.m_Book = Child(manager.gameObject, "Book", Vector3.zero);
			book.m_Book.AddComponent<exSprite>();
			book.m_Book.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
			book.m_Book.SetActive(false);

			GameObject template = Child(prefabs, "DialogCustomerBook", Vector3.zero);
			CustomerBookDialog dialog = template.AddComponent<CustomerBookDialog>();
			CustomerCatBookSetting.InnerClass[] customers = Resources.Load<CustomerCatBookSetting>("CustomerCatBookSetting.param").Param;
			for (int i = 0; i < customers.Length; i++)
			{
				GameObject photo = Child(template, customers[i].CustomerId.ToString(), new Vector3(-360f + (i % 4) * 240f, 120f - (i / 4) * 240f, -5f));
				photo.AddComponent<BoxCollider>().size = new Vector3(200f, 200f, 1f);
				photo.AddComponent<ButtonManager>().CallBackClass = template;
				photo.AddComponent<CustomerBookDialogPhotoObject>();
				photo.AddComponent<exSprite>();
			}
			UIController.MakePlaceholder(dialog);
			EngineHost.RegisterPrefab("Dialog/DialogCustomerBook", template);

			GameObject detailTemplate = Child(prefabs, "DialogCustomerBookDetail", Vector3.zero);
			CustomerBookDetailDialog detail = detailTemplate.AddComponent<CustomerBookDetailDialog>();
			detail.m_NameText = AddPopupText(Child(detailTemplate, "Name", new Vector3(0f, 200f, -5f)), "NameText");
			detail.m_CommentText = AddPopupText(Child(detailTemplate, "Comment", new Vector3(0f, -150f, -5f)), "CommentText");
			UIController.MakePlaceholder(detail);
			EngineHost.RegisterPrefab("Dialog/DialogCustomerBookDetail", detailTemplate);

			AddBookAcceptDialog<CustomerBookAchieveAcceptDialog>(prefabs, "DialogCustomerBookAchieveAccept");
		}

		/// <summary>A book's reward dialog (the customer book's, also the fish book's): its message and its three results' parts.</summary>
		private static void AddBookAcceptDialog<T>(GameObject prefabs, string name) where T : CustomerBookAchieveAcceptDialog
		{
			GameObject accept = Child(prefabs, name, Vector3.zero);
			T acceptDialog = accept.AddComponent<T>();
			AddPopupText(accept, "MessageText");
			foreach (string part in new string[] { "AchieveAccept", "AchieveExist", "AchieveNetworkError" })
			{
				Child(accept, part, Vector3.zero);
			}
			UIController.MakePlaceholder(acceptDialog);
			EngineHost.RegisterPrefab("Dialog/" + name, accept);
		}

		/// <summary>
		/// The crop icon (a prefab of its own) that an obstacle tree's explorer timber flies to the storage with
		/// (FlowerSeedAnimationManager.m_UICropObj of the tree's ExplorerTimber): a sprite with its renderer and the
		/// UICropAnimation that moves it.
		/// </summary>
		private static void AddExplorerTimberCrop(GameObject prefabs, List<ObstacleTreeManager> trees)
		{
			GameObject crop = Child(prefabs, "UICropObj", Vector3.zero);
			crop.AddComponent<exSprite>();
			crop.AddComponent<MeshRenderer>();
			UIController.MakePlaceholder(crop.AddComponent<UICropAnimation>());
			foreach (ObstacleTreeManager tree in trees)
			{
				tree.m_ExplorerTimberPrefab.m_AnimeManager.m_UICropObj = crop;
			}
		}

		/// <summary>
		/// The star rock's present dialog (Resources/Dialog/DialogRockStarItem): its opening animation's clip ends with the
		/// event that lets it be closed (RockStarItemDialog.FinishEffects), and a finger-sized close button; its other fields are filled as UIController
		/// fills a placeholder.
		/// </summary>
		private static void AddRockStarItemDialog(GameObject prefabs)
		{
			GameObject template = Child(prefabs, "DialogRockStarItem", Vector3.zero);
			RockStarItemDialog dialog = template.AddComponent<RockStarItemDialog>();
			dialog.m_CloseButton = AddDialogButton(template, "CloseButton", new Vector3(450f, 250f, -1f)).GetComponent<BoxCollider>();
			AnimationClip clip = new AnimationClip { length = 1f };
			clip.AddEvent(new AnimationEvent { time = 1f, functionName = "FinishEffects" });
			template.AddComponent<Animation>().AddClip(clip, "OpenDialog");
			UIController.MakePlaceholder(dialog);
			EngineHost.RegisterPrefab("Dialog/DialogRockStarItem", template);
		}
	}
}
