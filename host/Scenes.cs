// The engine's host part for the game's scenes. No scene files exist, so each scene the code loads is a builder
// that makes the scene's root objects with the game's own components and sets their serialized fields, as the
// scene file would (after it returns, the engine wakes them). Art is not here: sprites, texts and colliders are
// blank, and a prefab is a template under an inactive "Prefabs" object (an item's prefab that needs parts is
// registered as Resources/<ObjectName> with EngineHost.RegisterPrefab).
// - boot: the services the client talks to the server with (Credentials set to LOCAL, the game-server stand-in on
//   this machine), the title camera, logo, opening story and terms dialog (with the title's UI for the dialogs it
//   opens), and BootController.
// - game_newIsland: the island, always loaded under a loader scene (boot or SwitchFriendIsland) that holds the
//   services: the main camera, the UI with its camera, GameController and the managers its start reaches.
// - SwitchFriendIsland: the services (apart from the loader, which goes once the island is up) and
//   FriendIslandSwitch with its loading meter.
// Each screen stands apart in the world (the island near the origin, the UI and the title far above it), so a
// point is seen by one camera (Cameras lists them).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Drarivan.Networking;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		public const string BOOT = "boot";
		public const string ISLAND = "game_newIsland";
		public const string SWITCH_ISLAND = "SwitchFriendIsland";

		private static readonly Vector3 UI_ORIGIN = new Vector3(0f, 10000f, 0f);
		private static readonly Vector3 TITLE_ORIGIN = new Vector3(0f, 20000f, 0f);
		private const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		private const int MAX_PLACEHOLDER_DEPTH = 8;

		private static Transform s_Prefabs;

		/// <summary>The managers of the island scene, one object each, in waking order.</summary>
		private static readonly Type[] ISLAND_MANAGERS = new Type[]
		{
			typeof(GameController), typeof(PlayerController), typeof(MapController), typeof(TouchController),
			typeof(CatController), typeof(CustomerManager), typeof(CustomerLotController), typeof(CruiseShipManager),
			typeof(TutorialController), typeof(OrderShopPositionManager), typeof(ShopLevelController),
			typeof(ShopLineManager), typeof(SignboardController), typeof(AnimalController), typeof(FishingController),
			typeof(FisheryController), typeof(EventController), typeof(AchievementController), typeof(TravelerController),
			typeof(AccessoryManager), typeof(BonusItemController), typeof(FunctionController),
			typeof(ServerParamManager), typeof(ResourceManager), typeof(TileDecopartsManager), typeof(ShipController),
			typeof(BallTossGameManager), typeof(GameService), typeof(NativeReceiver),
			typeof(ExplorerController),
		};

		/// <summary>The cameras of the loaded scenes.</summary>
		public static readonly List<Camera> Cameras = new List<Camera>();

		public static void Register()
		{
			EngineHost.RegisterScene(BOOT, Boot);
			EngineHost.RegisterScene(ISLAND, Island);
			EngineHost.RegisterScene(SWITCH_ISLAND, SwitchFriendIsland);
		}

		public static void Boot()
		{
			GameObject boot = new GameObject("Boot");
			AddServices(boot);
			// Far back: the dialogs the terms open stand at the depths DialogManager gives them (hundreds of units).
			Camera camera = AddCamera("TitleCamera", TITLE_ORIGIN + new Vector3(0f, 0f, -1000f), 5f);
			GameObject prefabs = Child(null, "Prefabs", TITLE_ORIGIN);
			prefabs.SetActive(false);

			// The title logo: its charas pop in one by one and play their animation when tapped.
			GameObject logoObject = Child(null, "Logo", TITLE_ORIGIN + new Vector3(0f, 2.5f, 0f));
			GameObject[] charas = new GameObject[3];
			for (int i = 0; i < charas.Length; i++)
			{
				charas[i] = Child(logoObject, "Chara" + i, new Vector3(i * 2f - 2f, 0f, 0f));
				charas[i].AddComponent<BoxCollider>();
				charas[i].AddComponent<Animation>();
				Child(charas[i], "Body", Vector3.zero).AddComponent<exSprite>();
			}
			Logo logo = logoObject.AddComponent<Logo>();
			Type paramType = typeof(Logo).GetNestedType("Param", BindingFlags.NonPublic);
			Array paramArray = Array.CreateInstance(paramType, 2);
			for (int i = 0; i < 2; i++)
			{
				object param = Activator.CreateInstance(paramType, true);
				Set(param, "easeType1", iTween.EaseType.easeOutCubic);
				Set(param, "easeType2", iTween.EaseType.easeOutElastic);
				Set(param, "scale", new Vector3(1.3f, 1.3f, 1f));
				Set(param, "time1", 0.2f);
				Set(param, "time2", 0.5f);
				Set(param, "delay2", 0.1f);
				Set(param, "actionInterval", i == 0 ? 0.15f : 0.3f);
				Set(param, "offset", new Vector3(0f, 0.3f, 0f));
				paramArray.SetValue(param, i);
			}
			Set(logo, "charas", charas);
			Set(logo, "paramArray", paramArray);

			// The opening: the picture story told by the star, and the fall into the island.
			GameObject openingObject = Child(null, "Opening", TITLE_ORIGIN);
			Animation openingAnimation = openingObject.AddComponent<Animation>();
			openingAnimation.AddClip(new AnimationClip { length = 3f }, "Fall");
			openingAnimation.AddClip(new AnimationClip { length = 1.5f }, "Fall2");
			Opening opening = openingObject.AddComponent<Opening>();
			GameObject sky = Child(openingObject, "Sky", Vector3.zero);
			MeshFilter bg = Child(sky, "Bg", new Vector3(0f, 0f, 10f)).AddComponent<MeshFilter>();
			bg.sharedMesh = new Mesh { vertices = new Vector3[] { new Vector3(-9f, 5f, 0f), new Vector3(-9f, -5f, 0f), new Vector3(9f, 5f, 0f), new Vector3(9f, -5f, 0f) } };
			GameObject storyBox = Child(openingObject, "StoryBox", Vector3.zero);
			Transform[] stories = new Transform[3];
			string[] textKeys = new string[stories.Length];
			Color32[] colors = new Color32[stories.Length * 2];
			for (int i = 0; i < stories.Length; i++)
			{
				stories[i] = Child(storyBox, "Story" + i, new Vector3(i * 12f, 0f, 0f)).transform;
				stories[i].gameObject.AddComponent<exSprite>();
				textKeys[i] = "OPENING_STORY_" + (i + 1);
				colors[i * 2] = new Color32((byte)(20 + i * 40), 30, 90, 255);
				colors[i * 2 + 1] = new Color32((byte)(60 + i * 40), 90, 160, 255);
			}
			GameObject star = Child(openingObject, "Star", new Vector3(4f, 3f, -1f));
			star.AddComponent<Animation>();
			exSpriteAnimation starAnime = star.AddComponent<exSpriteAnimation>();
			exSpriteAnimClip starClip = ScriptableObject.CreateInstance<exSpriteAnimClip>();
			starClip.name = "StarAnime";
			starClip.wrapMode = WrapMode.Loop;
			for (int i = 0; i < 2; i++)
			{
				starClip.frameInfos.Add(new exSpriteAnimClip.FrameInfo { length = 0.2f });
			}
			starAnime.animations.Add(starClip);
			Child(star, "starDustParticle", Vector3.zero).AddComponent<ParticleEmitter>();
			GameObject starBody = Child(star, "StarBody", Vector3.zero);
			starBody.AddComponent<BoxCollider>();
			starBody.AddComponent<Star>().SetCamera(camera);
			AddPath(openingObject, "StarIn", new Vector3(8f, 6f, -1f), new Vector3(4f, 3f, -1f));
			AddPath(openingObject, "StarFall", new Vector3(4f, 3f, -1f), new Vector3(0f, -8f, -1f));
			GameObject hoshi = Child(prefabs, "Hoshi", Vector3.zero);
			hoshi.AddComponent<Hoshi>().sprite = hoshi.AddComponent<exSprite>();
			Set(opening, "pictureFadeInColor", new Color32(0, 0, 0, 255));
			Set(opening, "colorTable", colors);
			Set(opening, "skyColorUp", new Color(0.1f, 0.2f, 0.6f, 1f));
			Set(opening, "skyColorBottom", new Color(0.5f, 0.8f, 1f, 1f));
			Set(opening, "textMesh", Child(openingObject, "Text", new Vector3(0f, -3.5f, -2f)).AddComponent<TextMesh>());
			Set(opening, "textKeys", textKeys);
			Set(opening, "shootingStarManager", AddShootingStars(openingObject, prefabs, camera));
			Set(opening, "openingCamera", camera);
			Set(opening, "sky", sky.transform);
			Set(opening, "bgMeshFilter", bg);
			Set(opening, "storyBox", storyBox.transform);
			Set(opening, "stories", stories);
			Set(opening, "objects", Child(openingObject, "Objects", Vector3.zero).transform);
			Set(opening, "hoshiPrefab", hoshi);
			Set(opening, "hoshiCount", 12);
			Set(opening, "star", star.transform);
			Set(opening, "starAnime", starAnime);
			Set(opening, "storyBoxStartPosition", Child(openingObject, "StoryBoxStart", new Vector3(-12f, 0f, 0f)).transform);

			// The terms, hidden until a first run shows them; its buttons answer through BootController.CheckTouch.
			GameObject dialog = Child(null, "AgreementDialog", TITLE_ORIGIN + new Vector3(0f, 0f, -3f));
			dialog.SetActive(false);
			dialog.AddComponent<Animation>();
			AgreementDialog agreement = dialog.AddComponent<AgreementDialog>();
			agreement.m_TitleText = AddText(dialog, "Title", new Vector3(0f, 3.5f, 0f));
			agreement.m_AgreementText = AddText(AddButton(dialog, "AgreementTextButton", new Vector3(0f, 1.5f, 0f)), "Text", Vector3.zero);
			GameObject checkBox = AddButton(dialog, "CheckBox", new Vector3(-4f, -0.5f, 0f));
			agreement.CheckIcon = Child(checkBox, "CheckIcon", Vector3.zero);
			agreement.m_CheckText = AddText(dialog, "CheckText", new Vector3(1f, -0.5f, 0f));
			GameObject agree = AddButton(dialog, "AgreeButton", new Vector3(0f, -2.5f, 0f));
			agreement.AgreeButton = agree.AddComponent<exSpriteBorder>();
			agreement.AgreeButtonBoxCollider = agree.GetComponent<BoxCollider>();
			agreement.m_AgreeText = AddText(agree, "Text", Vector3.zero);
			agreement.m_AdvancedButton = AddButton(dialog, "AdvancedButton", new Vector3(0f, -4f, 0f));
			agreement.m_AdvancedText = AddText(agreement.m_AdvancedButton, "Text", Vector3.zero);
			agreement.m_AdvancedButton.SetActive(false);
			// The dialogs the terms open (taking over an account, the web view) open in the title's own UI, which
			// goes with the terms.
			GameObject titleUI = Child(dialog, "TitleUI", Vector3.zero);
			titleUI.AddComponent<DialogManager>();
			titleUI.AddComponent<BackGroundAnimation>();
			titleUI.AddComponent<UIController>().m_UICamera = camera;

			// The social SDK's manager starts the SDK (FB.Init) and stays across scenes.
			new GameObject("FacebookManager").AddComponent<FacebookManager>();

			BootController controller = boot.AddComponent<BootController>();
			controller.m_Camera = camera;
			controller.m_logo = logo;
			controller.m_opening = opening;
			controller.m_AgreementDialog = agreement;
		}

		public static void Island()
		{
			Camera mainCamera = AddCamera("MainCamera", GameCamera.POSITION_DEFAULT, GameCamera.DEFAULT_SIZE);
			mainCamera.gameObject.tag = "MainCamera";
			mainCamera.gameObject.AddComponent<GameCamera>();
			Camera uiCamera = AddCamera("UICamera", UI_ORIGIN + new Vector3(0f, 0f, -1000f), 320f);

			GameObject prefabs = Child(null, "Prefabs", Vector3.zero);
			prefabs.SetActive(false);
			s_Prefabs = prefabs.transform;

			// The UI: the island screen's displays (those DialogManager places by name), the dialogs and the chat.
			GameObject ui = Child(null, "UI", UI_ORIGIN);
			ui.AddComponent<DialogManager>();
			ui.AddComponent<BackGroundAnimation>();
			UIController controller = ui.AddComponent<UIController>();
			controller.m_UICamera = uiCamera;
			controller.m_DefaultUI = Child(ui, "DefaultUI", Vector3.zero);
			foreach (string display in new string[] { "Ruby", "Money", "CatCoin", "EventCurrency" })
			{
				Child(controller.m_DefaultUI, display, Vector3.zero);
			}
			// The island screen's buttons call back the UI (UIController.ButtonReleased); the like button shows on a
			// friend's island.
			controller.m_ShopIcon = AddUIButton(controller, "ShopIcon", new Vector3(480f, -240f, 0f));
			controller.m_OrderLineButton = AddUIButton(controller, "OrderLineButton", new Vector3(-480f, -240f, 0f));
			// The order dialog dims the button and its icon while the bag holds items.
			AddIcon(controller.m_OrderLineButton);
			AddIcon(Child(controller.m_OrderLineButton, "Icon", Vector3.zero));
			// It keeps its place on the screen, where the order dialog puts it back when it closes.
			ScreenPlacement orderLinePlace = controller.m_OrderLineButton.AddComponent<ScreenPlacement>();
			orderLinePlace.m_Camera = uiCamera;
			orderLinePlace.m_ViewportPoint = new Vector2(0.5f - 480f / Screen.width, 0.5f - 240f / Screen.height);
			orderLinePlace.Reposition();
			controller.m_PresentIcon = AddUIButton(controller, "PresentBox", new Vector3(480f, -110f, 0f));
			controller.m_LikeButton = AddUIButton(controller, "LikeButton", new Vector3(480f, 20f, 0f));
			// --- Island screen buttons of the ways in: settings, the ruby icon (the premium store), the
			// share icon (screenshot) and the exchange button (its tap goes to ExchangeButtonManager.OnTap).
			controller.m_ConfigButton = AddUIButton(controller, "ConfigButton", new Vector3(-480f, 240f, 0f));
			controller.m_RubyIcon = AddUIButton(controller, "RubyIcon", new Vector3(-200f, 260f, 0f)).AddComponent<Animation>();
			controller.m_ShareIcon = AddUIButton(controller, "ShareIcon", new Vector3(340f, -240f, 0f));
			GameObject exchangeButton = AddUIButton(controller, "ExchangeButton", new Vector3(-480f, -110f, 0f));
			ExchangeButtonManager exchange = exchangeButton.AddComponent<ExchangeButtonManager>();
			Set(exchange, "m_BoxCollider", exchangeButton.GetComponent<BoxCollider>());
			exchangeButton.GetComponent<ButtonManager>().CallBackClass = exchangeButton;
			Set(exchangeButton.GetComponent<ButtonManager>(), "m_ReleasedMethod", "OnTap");
			controller.NamePlate = Child(ui, "NamePlate", Vector3.zero);
			controller.m_NamePlateNameButton = Child(controller.NamePlate, "NameButton", new Vector3(0f, 40f, 0f));
			controller.m_NamePlateNameButton.AddComponent<BoxCollider>().size = new Vector3(100f, 60f, 1f);
			controller.m_NamePlateNameButton.AddComponent<ButtonManager>().CallBackClass = ui;
			// --- end of the island screen buttons
			JalrizoChatDialog chat = AddChatDialog(ui, prefabs);
			// The rod box's dialog, under the name the fishing tutorials find it by (no class is named after it).
			GameObject rodDialog = Child(ui, FishingRodDialog.DIALOG_NAME, Vector3.zero);
			rodDialog.SetActive(false);
			AddFishingRodDialogParts(rodDialog.AddComponent<FishingRodDialog>());
			AddFishingFightUI(ui);
			AddLvUpFishingDialog(prefabs);
			AddShopDialog(prefabs);
			AddShopAkindoDialog(prefabs);
			// The UI's atlas (blank, no art), which the shop's price tags take their currency icons from.
			controller.m_UIAtlas = ScriptableObject.CreateInstance<exAtlas>();
			controller.m_ObjectMoveAssistButtons = AddObjectMoveAssistButtons(ui);
			FishingPopup baitPopup = AddBaitPopup(ui, prefabs);
			AddShopOrderDialog(prefabs);
			AddTutorialAnimes(prefabs);
			AddLevelUpDialog(prefabs);
			AddFacilityPopup(ui, prefabs);
			AddFacilityEnhanceDetailDialog(prefabs);
			AddFacilityEnhanceDialog(prefabs);
			AddAnimalPopup(ui);
			AddExchangeDialog(prefabs);
			AddConfigDialog(prefabs);
			AddAddRubyDialog(prefabs);
			AddMyTravelerDialog(prefabs);
			AddOtherTravelerDialog(prefabs);
			AddAccessorySpeechDialog(prefabs);
			AddOrderLineDialog(prefabs);
			AddMissionDialogs(prefabs);
			AddRockStarItemDialog(prefabs);
			AddFishDictionaryDialog(prefabs);
			AddFishBook(prefabs);
			AddFlowerBookDialogs(prefabs);
			List<Component> parts = new List<Component>(ui.GetComponents<MonoBehaviour>());
			parts.Add(chat);
			parts.Add(Child(controller.m_DefaultUI, "UIUpgradeEvent", Vector3.zero).AddComponent<UpgradeEventUIManager>());
			parts.Add(Child(controller.m_DefaultUI, "UIScoreEvent", Vector3.zero).AddComponent<ScoreEventCounterManager>());
			foreach (GameObject slot in chat.m_SlotPrefab_MyTexts.Concat(chat.m_SlotPrefab_OtherTexts).Concat(new GameObject[] { chat.m_SlotPrefab_MyVoice, chat.m_SlotPrefab_OtherVoice }))
			{
				parts.Add(slot.AddComponent<JalrizoChatMessageSlot>());
			}

			// The cat: the prefab CatController makes each cat from.
			GameObject cat = Child(prefabs, "Drarivan", Vector3.zero);
			cat.AddComponent<exSprite>();
			cat.AddComponent<exSpriteAnimation>();
			cat.AddComponent<MeshRenderer>();
			cat.AddComponent<BoxCollider>();
			cat.AddComponent<CharacterAccessoryManager>();
			cat.AddComponent<CharacterAnimeManager>();
			cat.AddComponent<Character>();
			// The parts its motions take on and off (CharacterAnimeManager.AcquireChildObject): the stamping dust,
			// the claws and the eyelids.
			Child(cat, "jidanda", Vector3.zero).AddComponent<ParticleEmitter>();
			foreach (string part in new string[] { "nail", "mabuta" })
			{
				Child(cat, part, Vector3.zero).AddComponent<exSprite>().gameObject.AddComponent<MeshRenderer>();
			}
			// Its shadow on the ground, which the decorations' states move apart from the cat (a jump, a swing).
			GameObject shadow = Child(cat, "Shadow", Vector3.zero);
			shadow.AddComponent<exSprite>();
			shadow.AddComponent<MeshRenderer>();
			// Its animations, one clip for each of its motions (blank: one picture's time), whose lengths the
			// decorations' states time their moves by.
			exSpriteAnimation catAnime = cat.GetComponent<exSpriteAnimation>();
			Dictionary<CharaAnime, string[]> motions = (Dictionary<CharaAnime, string[]>)typeof(CharacterAnimeManager)
				.GetField("anime2names", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			foreach (string clipName in motions.Values.SelectMany(names => names).Distinct())
			{
				exSpriteAnimClip clip = ScriptableObject.CreateInstance<exSpriteAnimClip>();
				clip.name = clipName;
				clip.frameInfos.Add(new exSpriteAnimClip.FrameInfo { length = 0.5f });
				catAnime.animations.Add(clip);
			}

			// The managers, then what each one's fields refer to: the scene's one instance of a manager or camera,
			// the shipped table of a table type, else a blank object (UIController.MakePlaceholder).
			Dictionary<Type, Component> scene = new Dictionary<Type, Component>();
			scene[typeof(Camera)] = mainCamera;
			scene[typeof(UIController)] = controller;
			foreach (Type type in ISLAND_MANAGERS)
			{
				scene[type] = new GameObject(type.Name).AddComponent(type);
			}
			GetComponent<CatController>(scene).characterPrefab = cat;
			AddSpeechPrefab(GetComponent<CatController>(scene), prefabs);
			// The welcome of the second island's new customers (Singleton<WelComeManager>, found in the scene).
			scene[typeof(WelComeManager)] = new GameObject("WelComeManager").AddComponent<WelComeManager>();
			// The second island's customer: an island cat's parts with the customer's own class.
			GameObject customer = Child(prefabs, "Customer", Vector3.zero);
			customer.AddComponent<exSprite>();
			customer.AddComponent<exSpriteAnimation>();
			customer.AddComponent<MeshRenderer>();
			customer.AddComponent<BoxCollider>();
			customer.AddComponent<CharacterAccessoryManager>();
			customer.AddComponent<CharacterAnimeManager>();
			customer.AddComponent<Customer>();
			GetComponent<CustomerManager>(scene).characterPrefab = customer;
			// The second island's customer book, which counts each customer's orders.
			scene[typeof(CustomerBookManager)] = new GameObject("CustomerBookManager").AddComponent<CustomerBookManager>();
			AddCustomerBook(GetComponent<CustomerBookManager>(scene), prefabs);
			AddCruiseShip(GetComponent<CruiseShipManager>(scene), prefabs);
			AddExtendAreaManager(scene);
			AddMapChangeDialog(prefabs);
			// The shop's clerk, who waits by the boxed shop until it opens, is one of the island's cats.
			GetComponent<OrderShopPositionManager>(scene).m_waitCharaPrefab = cat;
			// Each facility's reserve slots, as the scene holds them (three to start; rubies add more).
			GetComponent<PlayerController>(scene).m_FacilityCount = Enumerable.Repeat(3, PlayerController.FACILITIES).ToArray();
			AddOrderLine(GetComponent<OrderShopPositionManager>(scene), GetComponent<ShopLineManager>(scene), prefabs);
			// The ship comes in and sails with its own animation.
			GetComponent<ShipController>(scene).gameObject.AddComponent<Animation>();
			AccessoryManager accessories = GetComponent<AccessoryManager>(scene);
			accessories.m_SalesList.Head.Add("CLHEADTRAVELERBLUE");
			accessories.m_SalesList.BodyUp.Add("CLBODYTRAVELERBLUE");
			// The island's objects go in the boxes under the game object, beside the fishing place.
			GameController game = GetComponent<GameController>(scene);
			game.m_Game = Child(game.gameObject, "Game", Vector3.zero);
			// The order shop is the game's cat house (Game/CATHOUSE), where its extension's celebration finds it.
			GetComponent<OrderShopPositionManager>(scene).name = "CATHOUSE";
			GetComponent<OrderShopPositionManager>(scene).transform.parent = game.m_Game.transform;
			foreach (FieldInfo field in typeof(GameController).GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (field.FieldType == typeof(GameObject) && field.Name.EndsWith("Box"))
				{
					field.SetValue(game, Child(game.m_Game, field.Name, Vector3.zero));
				}
			}
			// --- The explorer's house and its popup, the flower beds the butterflies come to (the
			// game's own box) and the island's clouds and weathercock.
			AddExplorerHouse(GetComponent<ExplorerController>(scene), baitPopup, ui);
			GetComponent<AnimalController>(scene).m_FlowerBedBox = game.m_FlowerBedBox.transform;
			AddSkyParts();
			// --- end of the explorer's house, flower beds and sky
			FishingController fishingController = GetComponent<FishingController>(scene);
			AddFishingPlace(game.m_Game, prefabs, fishingController, baitPopup);
			AddIslandPopups(ui, prefabs, GetComponent<TouchController>(scene));
			parts.AddRange(AddFisheryHarbour(GetComponent<FisheryController>(scene), prefabs));
			parts.Add(fishingController.m_FishingPoint);
			parts.Add(fishingController.m_BrokenFishingPoint);
			parts.Add(fishingController.m_BrokenFishingPoint.GetComponent<BrokenFishingObject>());
			// The travel base, repaired as a building of its own kind.
			GameObject travelerBase = Child(game.m_Game, "TravelerBasePoint", TravelerController.FIRST_MAP_BASE_POS);
			travelerBase.AddComponent<BoxCollider>();
			Set(travelerBase.AddComponent<ExtendBuildingObject>(), "m_BuildingType", ExtendBuildingObject.ExtendBuildingType.TRAVELER);
			SetTravelBaseRepair(travelerBase.GetComponent<ExtendBuildingObject>());
			parts.Add(travelerBase.AddComponent<TravelerBasePoint>());
			parts.Add(travelerBase.GetComponent<ExtendBuildingObject>());
			parts.AddRange(cat.GetComponents<MonoBehaviour>());
			List<ObstacleTreeManager> trees = new List<ObstacleTreeManager>();
			HashSet<string> itemPrefabs = new HashSet<string>();
			game.m_ItemList = Resources.Load<ItemListParam>("ItemListParam.param");
			foreach (ItemListParam.InnerClass item in game.m_ItemList.Param)
			{
				Component part = AddItemPrefab(prefabs, item);
				if (part != null && itemPrefabs.Add(item.ObjectName.ToString()))
				{
					parts.Add(part);
					if (part is ObstacleTreeManager)
					{
						trees.Add((ObstacleTreeManager)part);
					}
				}
			}
			// A new cat comes hanging from its balloon (GameController.DrarivanPurchase): under the balloon, one of the
			// cat prefab's (made once that is whole), hidden until it lets go.
			game.m_BalloonCat = Child(prefabs, "BalloonCat", Vector3.zero);
			game.m_BalloonCat.AddComponent<CatBalloonAnimationManager>();
			GameObject balloon = Child(game.m_BalloonCat, "Balloon", new Vector3(0f, 1.5f, 0f));
			balloon.AddComponent<BoxCollider>();
			balloon.AddComponent<BalloonAnimationManager>();
			foreach (Type type in ISLAND_MANAGERS)
			{
				parts.Add(scene[type]);
			}
			Link(parts, scene, uiCamera);
			// The tutorials' dark screen (behind a speech or a tutorial dialog) covers the UI's screen in front of its
			// dialogs, so a tap under it reaches nothing (TouchController.CheckMoveUIObj and the dialogs meet it first).
			TutorialBg bgBlack = GetComponent<TutorialController>(scene).m_BgBlack;
			bgBlack.transform.parent = ui.transform;
			bgBlack.transform.localPosition = new Vector3(0f, 0f, -900f);
			bgBlack.gameObject.AddComponent<BoxCollider>().size = new Vector3(1136f, 640f, 1f);
			GameObject balloonCat = UnityEngine.Object.Instantiate(cat, game.m_BalloonCat.transform);
			balloonCat.name = cat.name;
			balloonCat.SetActive(false);
			// Each picture of an item's prefab is drawn by its renderer (the blank parts Link made too).
			foreach (string name in itemPrefabs)
			{
				foreach (exSprite sprite in s_Prefabs.Find(name).GetComponentsInChildren<exSprite>(true))
				{
					if (sprite.GetComponent<Renderer>() == null)
					{
						sprite.gameObject.AddComponent<MeshRenderer>();
					}
				}
			}
			// An obstacle tree is no fruit tree: it has no TreeManager.
			foreach (ObstacleTreeManager tree in trees)
			{
				UnityEngine.Object.DestroyImmediate(tree.m_TreeManager.gameObject);
			}
			AddExplorerTimberCrop(prefabs, trees);

			// Any other item's prefab (Resources/<ObjectName>, blank with no art) holds what every placed item has; every
			// item's prefab holds its object's size in cells (the item table's DiamondSide), as a bought one is placed by it
			// before its ObjectManager starts.
			foreach (ItemListParam.InnerClass item in game.m_ItemList.Param)
			{
				GameObject prefab = Resources.Load(item.ObjectName.ToString()) as GameObject;
				if (!itemPrefabs.Contains(item.ObjectName.ToString()) && prefab != null && prefab.GetComponent<ObjectManager>() == null)
				{
					prefab.AddComponent<exSprite>();
					prefab.AddComponent<MeshCollider>();
					prefab.AddComponent<ObjectManager>();
				}
				if (prefab != null && prefab.GetComponent<ObjectManager>() != null)
				{
					prefab.GetComponent<ObjectManager>().m_SideDiamond = item.DiamondSide;
					// The item that flies to the shop icon when it is put away (ObjectManager.ObjectPutAway).
					prefab.GetComponent<ObjectManager>().m_GetItem = GetItemTemplate(prefabs);
				}
			}

			AddIslandParts(scene, controller, prefabs);

			// The chat's layout, as its prefab sets it: the size of a message slot, where a player's name is
			// tapped, the direction it scrolls.
			foreach (JalrizoSlot slot in ui.GetComponentsInChildren<JalrizoSlot>(true))
			{
				slot.m_SlotSize = new Vector2(600f, 60f);
			}
			foreach (JalrizoChatMessageSlot slot in ui.GetComponentsInChildren<JalrizoChatMessageSlot>(true).Concat(prefabs.GetComponentsInChildren<JalrizoChatMessageSlot>(true)))
			{
				slot.m_SlotSize = new Vector2(600f, 60f);
				slot.m_SimpleContentWidth = 500f;
				// Its buttons (a player's name, a voice's play and stop) answer to the slot itself.
				foreach (ButtonManager button in new ButtonManager[] { slot.m_PlayerButton, slot.m_PlayVoiceButton, slot.m_StopPlayVoiceButton })
				{
					button.gameObject.AddComponent<BoxCollider>().size = new Vector3(100f, 40f, 1f);
					button.CallBackClass = slot.gameObject;
				}
			}
			foreach (JalrizoScrollView view in ui.GetComponentsInChildren<JalrizoScrollView>(true))
			{
				view.m_ScrollState = JalrizoScrollView.ScrollState.HEIGHT;
			}
			// The time line above a page is no message: it shows no voice state.
			chat.m_TimeSlot.m_IsSystemMsgSlot = true;
		}

		// ---- The island's own parts that answer a tap (ship, signboards, expansion spots, explorer cave, fish book,
		// wildlife, hide-and-seek), the cautions rising on the island and the event currency counter. ----

		/// <summary>
		/// The parts of the island scene that a tap reaches or the code finds, as the scene holds them (placed where the
		/// island's first view shows them): the ship at its dock (a parent, as the second island's seesaw is), the
		/// fishing campaign's signboard, the broken explorer cave (a building repaired for its price and time), the
		/// expansion signboards and the bridge, staircase and beach spots, the fish book; the wildlife's templates are
		/// prefabs (apart from the scene), each with its collider; the cautions' field texts; the hide-and-seek
		/// characters' prefabs; and the UI's event currency counter.
		/// </summary>
		private static void AddIslandParts(Dictionary<Type, Component> scene, UIController controller, GameObject prefabs)
		{
			ShipController ship = GetComponent<ShipController>(scene);
			GameObject dock = Child(null, "ShipDock", new Vector3(27f, 14f, 0f));
			ship.transform.parent = dock.transform;
			BoxCollider shipCollider = ((GameObject)typeof(ShipController).GetField("m_ShipObject", FIELDS).GetValue(ship)).AddComponent<BoxCollider>();
			shipCollider.center = new Vector3(0f, 1f, 0f);
			shipCollider.size = new Vector3(6f, 4f, 1f);
			AddShipAnimations(ship.GetComponent<Animation>());

			// The tram to the other island (MapController.m_tramObject), where either island's first view sees it: a
			// building repaired for its price and time like the cave.
			GameObject tram = Child(null, "Tram", new Vector3(-16f, 2f, -20f));
			tram.AddComponent<BoxCollider>().size = new Vector3(4f, 3f, 1f);
			TramController tramController = tram.AddComponent<TramController>();
			tramController.m_tram = Child(tram, "Car", Vector3.zero);
			ExtendBuildingObject tramRepair = tram.AddComponent<ExtendBuildingObject>();
			Set(tramRepair, "m_extendType", ExtendBuildingObject.ExtendType.TRAM);
			Set(tramRepair, "m_Price", 3000);
			Set(tramRepair, "m_BuildTime", 600);
			Set(tramRepair, "m_GateNyanCount", 0);
			// The way the tutorial's workers come from the beach, line up and take their seats (in the car's space).
			tramController.m_FromBeachRoute = new List<Vector3> { new Vector3(-6f, -3f, 0f), new Vector3(-3f, -2f, 0f) };
			tramController.m_TramMatrixPositions = new List<Vector3> { new Vector3(-2.5f, -1.5f, -1f), new Vector3(-1.5f, -1.8f, -1f), new Vector3(-0.5f, -2.1f, -1f) };
			tramController.m_TramRidePositions = new List<Vector3> { new Vector3(-1f, 0.5f, -1f), new Vector3(0f, 0.5f, -1f), new Vector3(1f, 0.5f, -1f) };
			UIController.MakePlaceholder(tramRepair);
			UIController.MakePlaceholder(tramController);
			GetComponent<MapController>(scene).m_tramObject = tramController;

			// The fishing campaign's signboard stands at the fishing place (FishingController.GetSignBoard finds it there).
			SignboardController signboard = GetComponent<SignboardController>(scene);
			signboard.name = "Signboard";
			signboard.transform.parent = GetComponent<FishingController>(scene).m_FishingPoint.transform;
			signboard.transform.localPosition = new Vector3(3f, 2f, 0f);
			signboard.gameObject.AddComponent<Animation>();
			signboard.m_Collider.AddComponent<BoxCollider>().size = new Vector3(2f, 3f, 1f);

			// The explorer's cave and house are the first island's own parts (not on the second island).
			ExplorerController explorer = GetComponent<ExplorerController>(scene);
			GameObject cave = (GameObject)typeof(ExplorerController).GetField("m_BrokenCave", FIELDS).GetValue(explorer);
			explorer.transform.parent = GetComponent<MapController>(scene).GetFirstMapManager().transform;
			explorer.transform.localPosition = new Vector3(-16f, 0f, 0f);
			cave.AddComponent<BoxCollider>().size = new Vector3(4f, 3f, 1f);
			ExtendBuildingObject caveRepair = cave.AddComponent<ExtendBuildingObject>();
			Set(caveRepair, "m_Price", 3000);
			Set(caveRepair, "m_BuildTime", 600);
			Set(caveRepair, "m_GateNyanCount", 0);
			UIController.MakePlaceholder(caveRepair);
			cave.AddComponent<BrokenExplorerCave>();
			((GameObject)typeof(ExplorerController).GetField("m_ExplorerHouse", FIELDS).GetValue(explorer)).SetActive(false);

			// The expansion signboards and the bridge, staircase and beach (Scenes.P34a.cs).
			AddExtendFields(scene);

			// No rod is in hand until one is equipped (the scene's value).
			GetComponent<FishingController>(scene).m_UsingRod = ItemList.NONE;

			// The fish book at the fishing place.
			FishDictionaryObject book = GetComponent<FishingController>(scene).m_FishingPoint.GetComponentInChildren<FishDictionaryObject>(true);
			book.transform.localPosition = new Vector3(1.5f, 0.5f, 0f);
			book.gameObject.AddComponent<BoxCollider>();

			// The wildlife's templates (copied one by one as they come out) are prefabs apart from the scene.
			AnimalController animals = GetComponent<AnimalController>(scene);
			foreach (MonoBehaviour template in new MonoBehaviour[] { animals.m_Mole, animals.m_BigMole, animals.m_Crab, animals.m_BigCrab, animals.m_Butterfly, animals.m_FunassyiMole, animals.m_BigFunassyiMole })
			{
				template.transform.parent = prefabs.transform;
				template.gameObject.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1f);
			}

			// A tapped animal (as a harvest) gives an experience star, which fades and flies to the UI's experience gauge.
			GameController game = GetComponent<GameController>(scene);
			GameObject uiStar = UIStarTemplate(prefabs);
			game.m_ExpStarPrefab.AddComponent<exSprite>();
			game.m_ExpStarPrefab.AddComponent<EX2D_AlphaAnimation>();
			game.m_ExpStarPrefab.AddComponent<ExperienceStar>().m_UIStarObj = uiStar;
			// A served order's experience star flies from the cat to the gauge the same way.
			GetComponent<ShopLineManager>(scene).m_ExpObj = uiStar;
			AddShopOrderIsland2Dialog(prefabs, GetComponent<CustomerManager>(scene), uiStar);
			Child(controller.m_ExperienceGauge, "Experience", Vector3.zero).AddComponent<Animation>();

			// The cautions rise as field texts.
			TouchController touch = GetComponent<TouchController>(scene);
			// A slide is measured on a camera of its own that stays put while the main camera follows the finger.
			touch.m_TouchAssistCamera = Child(null, "TouchAssistCamera", GameCamera.POSITION_DEFAULT).AddComponent<Camera>();
			touch.m_TouchAssistCamera.orthographicSize = GameCamera.DEFAULT_SIZE;
			foreach (GameObject caution in new GameObject[] { touch.m_FieldCautionText, touch.m_UICautionText })
			{
				caution.transform.parent = prefabs.transform;
				UIController.MakePlaceholder(caution.AddComponent<FieldText>());
			}

			// The event currency's count on the island screen.
			GameObject currency = controller.m_DefaultUI.transform.Find("EventCurrency").gameObject;
			currency.AddComponent<TextMesh>();
			currency.AddComponent<TextMeshHelper>().m_TextMesh = currency.GetComponent<TextMesh>();
			currency.AddComponent<EventCurrencyCounterManager>();

			AddHideSeekPrefabs();
			AddMoveFriendIslandDialog(prefabs);
		}

		/// <summary>
		/// The islands' map the ship opens (Resources/Dialog/DialogMoveFriendIsland): a title and a button for each of
		/// its modes (recommended, fans, favourites), the side buttons that page, and the box of islands with a point
		/// for each island of a page and the island icon (its graphics animate, its name plate is a text on a border).
		/// </summary>
		private static void AddMoveFriendIslandDialog(GameObject prefabs)
		{
			GameObject template = Child(prefabs, "DialogMoveFriendIsland", Vector3.zero);
			MoveFriendIslandDialog dialog = template.AddComponent<MoveFriendIslandDialog>();
			foreach (string array in new string[] { "modeTitles", "modeSelectButtons", "sideButtons" })
			{
				GameObject[] parts = new GameObject[array == "sideButtons" ? 2 : 3];
				for (int i = 0; i < parts.Length; i++)
				{
					parts[i] = array == "modeTitles" ? Child(template, "Title" + i, Vector3.zero)
						: AddDialogButton(template, array == "sideButtons" ? SIDE_BUTTONS[i] : MODE_BUTTONS[i], new Vector3(array == "sideButtons" ? i * 900f - 450f : i * 120f - 120f, array == "sideButtons" ? 0f : -250f, 0f));
				}
				Set(dialog, array, parts);
			}
			GameObject box = Child(template, "islandBox", Vector3.zero);
			IslandBox islandBox = box.AddComponent<IslandBox>();
			Transform[] points = new Transform[6];
			for (int i = 0; i < points.Length; i++)
			{
				points[i] = Child(box, "Point" + i, new Vector3((i % 3) * 300f - 300f, (i / 3) * -200f + 100f, 0f)).transform;
			}
			Set(islandBox, "m_IslandPoints", points);
			Set(dialog, "islandBox", islandBox);
			AddDialogButton(template, "CloseButton", new Vector3(480f, 250f, 0f));
			GameObject icon = Child(prefabs, "FriendIslandIcon", Vector3.zero);
			FriendIslandIcon islandIcon = icon.AddComponent<FriendIslandIcon>();
			UIController.MakePlaceholder(islandIcon);
			((Transform)typeof(FriendIslandIcon).GetField("graphics", FIELDS).GetValue(islandIcon)).gameObject.AddComponent<Animation>();
			GameObject name = ((TextMesh)typeof(FriendIslandIcon).GetField("nameText", FIELDS).GetValue(islandIcon)).gameObject;
			name.AddComponent<MeshRenderer>();
			GameObject iconButton = (GameObject)typeof(FriendIslandIcon).GetField("button", FIELDS).GetValue(islandIcon);
			iconButton.AddComponent<BoxCollider>().size = new Vector3(200f, 150f, 1f);
			ButtonManager iconButtonManager = iconButton.AddComponent<ButtonManager>();
			iconButtonManager.CallBackClass = icon;
			Set(iconButtonManager, "m_ReleasedMethod", "PushIsland");
			// The island's shop, with an option part for each shop level.
			GameObject shopIcon = Child(prefabs, "ExtendShopIcon", Vector3.zero);
			ExtendShopIconManager shop = shopIcon.AddComponent<ExtendShopIconManager>();
			for (int i = 0; i < shop.m_OptionItem.Length; i++)
			{
				shop.m_OptionItem[i] = Child(shopIcon, "Option" + i, Vector3.zero);
			}
			UIController.MakePlaceholder(shop);
			// Its picture is one of the shops' pictures (blank) on an atlas.
			exAtlas shops = ScriptableObject.CreateInstance<exAtlas>();
			shops.elements = new exAtlas.Element[] { new exAtlas.Element { name = "OrderShop0" }, new exAtlas.Element { name = "OrderShop1" }, new exAtlas.Element { name = "OrderShop2" } };
			shop.m_ExtendShopIcon.SetSprite(shops, 0);
			UnityEngine.Object.DestroyImmediate((GameObject)typeof(FriendIslandIcon).GetField("shopIconPrefab", FIELDS).GetValue(islandIcon));
			Set(islandIcon, "shopIconPrefab", shopIcon);
			Set(islandBox, "m_IconPrefab", islandIcon);
			// The menu of the player's own island in the list shows the same island icon.
			GameObject menu = Child(prefabs, "DialogMyIslandMenu", Vector3.zero);
			MyIslandMenuDialog menuDialog = menu.AddComponent<MyIslandMenuDialog>();
			Set(menuDialog, "m_FriendIslandIcon_Prefab", islandIcon);
			UIController.MakePlaceholder(menuDialog);
			EngineHost.RegisterPrefab("Dialog/DialogMyIslandMenu", menu);
			UIController.MakePlaceholder(dialog);
			EngineHost.RegisterPrefab("Dialog/DialogMoveFriendIsland", template);
		}

		/// <summary>
		/// The ship's animations (entering the port, setting out on a voyage) with their events, which call the ship back
		/// as the animation asset's events do.
		/// </summary>
		private static void AddShipAnimations(Animation animation)
		{
			AnimationClip enter = new AnimationClip { length = 3f };
			enter.AddEvent(new AnimationEvent { time = 3f, functionName = "OnFinishEnterPort" });
			animation.AddClip(enter, "ShipEnterPort");
			AnimationClip voyage = new AnimationClip { length = 4f };
			voyage.AddEvent(new AnimationEvent { time = 2f, functionName = "OnReachRelayPointVoyage" });
			voyage.AddEvent(new AnimationEvent { time = 4f, functionName = "OnFinishStartVoyage" });
			animation.AddClip(voyage, "ShipStartVoyage");
		}

		/// <summary>
		/// The hide-and-seek characters' prefabs (Resources/HideSeekEvent/&lt;name&gt;, one a target of the server's
		/// events): the character's collider, its sprite (animated) and shadow, the particles it comes and goes
		/// with, and the icon and count of what it gives.
		/// </summary>
		private static void AddHideSeekPrefabs()
		{
			GameObject getItem = (GameObject)Resources.Load("HideSeekEvent/GetItem");
			GetItemAnimation getItemAnimation = getItem.AddComponent<GetItemAnimation>();
			Child(getItem, "Icon", Vector3.zero).AddComponent<exSprite>();
			getItemAnimation.m_Icon = getItem.transform.Find("Icon").gameObject.AddComponent<ItemIconSprite>();
			getItemAnimation.m_Icon.changeFlag = true;
			GameObject count = Child(getItem, "Count", Vector3.zero);
			count.AddComponent<TextMesh>();
			getItemAnimation.m_CountText = count.AddComponent<TextMeshHelper>();
			getItemAnimation.m_CountText.m_TextMesh = count.GetComponent<TextMesh>();
			ParticleSystem arrive = ((GameObject)Resources.Load("HideSeekEvent/ArriveParticle")).AddComponent<ParticleSystem>();
			ParticleSystem leave = ((GameObject)Resources.Load("HideSeekEvent/LeaveParticle")).AddComponent<ParticleSystem>();
			foreach (string name in HIDE_SEEK_TARGETS)
			{
				GameObject prefab = (GameObject)Resources.Load("HideSeekEvent/" + name);
				prefab.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1f);
				GameObject sprite = Child(prefab, "Sprite", Vector3.zero);
				sprite.AddComponent<Animation>();
				sprite.AddComponent<exSprite>();
				sprite.AddComponent<exSpriteAnimation>();
				sprite.AddComponent<MeshRenderer>();
				exSpriteAnimClip wait = ScriptableObject.CreateInstance<exSpriteAnimClip>();
				wait.name = "Wait";
				wait.wrapMode = WrapMode.Loop;
				wait.frameInfos.Add(new exSpriteAnimClip.FrameInfo { length = 0.5f });
				sprite.GetComponent<exSpriteAnimation>().animations.Add(wait);
				Child(prefab, "Shadow", Vector3.zero).AddComponent<MeshRenderer>();
				HideSeekEventObjectManager hidden = prefab.AddComponent<HideSeekEventObjectManager>();
				HideSeekEventObjectManager.SpriteAnimationNames names = new HideSeekEventObjectManager.SpriteAnimationNames();
				names.arrives = names.waits = names.taps = names.leaves = new List<HideSeekEventObjectManager.SpriteAnimationNames.Percent>
				{
					new HideSeekEventObjectManager.SpriteAnimationNames.Percent { percent = 100f, animation = "Wait" },
				};
				Set(hidden, "m_SpriteAnimationNames", names);
				Set(hidden, "m_ArriveParticlePrefab", arrive);
				Set(hidden, "m_LeaveParticlePrefab", leave);
				Set(hidden, "m_GetItemAnimationPrefab", getItemAnimation);
			}
		}

		private static readonly string[] MODE_BUTTONS = new string[] { "RecommendButton", "FanButton", "FavoriteButton" };
		private static readonly string[] SIDE_BUTTONS = new string[] { "LeftArrow", "RightArrow" };

		/// <summary>A button of a dialog (its size in the UI's pixels), which calls back the dialog.</summary>
		private static GameObject AddDialogButton(GameObject dialog, string name, Vector3 localPosition)
		{
			GameObject button = Child(dialog, name, localPosition);
			button.AddComponent<BoxCollider>().size = new Vector3(100f, 80f, 1f);
			button.AddComponent<ButtonManager>().CallBackClass = dialog;
			return button;
		}

		/// <summary>The characters the hide-and-seek events hide (their targets' names in the server's events).</summary>
		private static readonly string[] HIDE_SEEK_TARGETS = new string[] { "HideSeekCat" };

		// ---- end of the island's own parts ----

		/// <summary>
		/// The fishing screen (UI/UIFishingFight, which FishingFightUI is found by): the level, experience and rank
		/// readout, the fight gauge with its fish and cat icons, and the quit button; hidden until fishing starts.
		/// </summary>
		private static void AddFishingFightUI(GameObject ui)
		{
			GameObject fight = Child(ui, "UIFishingFight", Vector3.zero);
			GameObject exp = Child(fight, "FishingExp", new Vector3(-400f, 250f, 0f));
			Child(exp, "FishIcon", Vector3.zero);
			GameObject gauge = Child(fight, "FishGauge", new Vector3(0f, 250f, 0f));
			Child(gauge, "MeterInner", Vector3.zero).AddComponent<exSpriteBorder>();
			Child(gauge, "FishIcon", new Vector3(150f, 0f, 0f));
			Child(gauge, "CatIcon", new Vector3(-150f, 0f, 0f));
			FishingFightUI fightUI = fight.AddComponent<FishingFightUI>();
			fightUI.m_usedMaterial = new Material[0];
			GameObject close = Child(fight, "CloseButton", new Vector3(500f, 250f, 0f));
			close.AddComponent<BoxCollider>().size = new Vector3(80f, 80f, 1f);
			close.AddComponent<ButtonManager>().CallBackClass = fight;
			Set(fightUI, "closeButton", close);
			Set(fightUI, "levelText", AddText(exp, "Level", new Vector3(-60f, 0f, 0f)));
			Set(fightUI, "expText", AddText(exp, "Exp", new Vector3(60f, 0f, 0f)));
			Set(fightUI, "rankText", AddText(exp, "Rank", new Vector3(0f, -40f, 0f)));
			Set(fightUI, "meterSprite", Child(exp, "Meter", new Vector3(0f, -20f, 0f)).AddComponent<exSpriteBorder>());
			fight.SetActive(false);
		}

		/// <summary>
		/// The fishing place (Game/FishingPointLocater) on the front edge of the first land: its cat stands on cell
		/// (12, 0) and casts onto the sea before it, where the fish swim along their path. Tapping it starts fishing,
		/// its rod box opens the rod dialog. Until it is mended, the broken one stands there instead.
		/// </summary>
		private static void AddFishingPlace(GameObject island, GameObject prefabs, FishingController controller, FishingPopup baitPopup)
		{
			Vector2 cell = MapControllerConstant.FIRST_ORIGIN + MapControllerConstant.STEP_X * 12f;
			Vector3 catPlace = new Vector3(cell.x, cell.y, 0f);
			GameObject locater = Child(island, "FishingPointLocater", catPlace - new Vector3(1f, 0f, 0f));
			GameObject pointObject = Child(locater, "FishingPoint", Vector3.zero);
			pointObject.AddComponent<BoxCollider>();
			FishingPoint point = pointObject.AddComponent<FishingPoint>();
			point.Routes = new Vector3[] { catPlace };
			point.fishingPoint = new Vector3(0f, -4f, 0f);
			point.rod = Child(pointObject, "Rod", Vector3.zero).AddComponent<FishingRod>();
			GameObject line = Child(pointObject, "Line", Vector3.zero);
			line.AddComponent<LineRenderer>();
			point.line = line.AddComponent<FishingLine>();
			point.fishingFloat = Child(pointObject, "Float", Vector3.zero).AddComponent<Float>();
			Child(pointObject, "Book", Vector3.zero).AddComponent<FishDictionaryObject>();
			Set(point.fishingFloat, "m_Buoy", AddBuoy(point.fishingFloat.gameObject));
			Set(point, "m_BaitPopup", baitPopup);
			FightController fight = Child(pointObject, "Fight", Vector3.zero).AddComponent<FightController>();
			Set(fight, "m_CirclePrefab", AddCirclePrefab(prefabs));
			Set(point, "m_FightController", fight);
			Set(point, "m_FishPrefab", AddFishPrefab(prefabs));
			FishPath path = Child(pointObject, "FishPath", Vector3.zero).AddComponent<FishPath>();
			path.Points = new Vector3[] { new Vector3(-2f, -5f, 0f), new Vector3(2f, -5f, 0f) };
			Set(point, "m_FishPaths", new FishPath[] { path });
			Child(pointObject, "RodBox", new Vector3(-1.5f, 0.5f, 0f)).AddComponent<BoxCollider>();
			controller.m_FishingPoint = point;
			// A new island's fishing place is broken until it is mended (FishingController.UnlockFishing).
			pointObject.SetActive(false);
			// The bait factory beside it (FishingController.GetBaitFactory), a processing facility with its id.
			GameObject baitFactory = Child(pointObject, ItemList.FISHBAITFACTORY.ToString(), new Vector3(3f, 1f, 0f));
			baitFactory.AddComponent<BoxCollider>();
			baitFactory.AddComponent<ProcessingFacilityManager>().m_ProcessingFacilityId = (int)FACILITY_ID.FISHBAITFACTORY;

			GameObject broken = Child(locater, "BrokenFishingPoint", Vector3.zero);
			broken.AddComponent<BoxCollider>();
			controller.m_BrokenFishingPoint = broken.AddComponent<ExtendBuildingObject>();
			broken.AddComponent<BrokenFishingObject>();
		}

		// ---- The fishery harbour (h23c) ----

		/// <summary>
		/// The fishery harbour (FisheryController's HarborLocator/FisheryHarbor) on the front edge left of the fishing
		/// place: its FisheryManager, whose cats come by cell (10, 0) and go along its pier, and the boats (children
		/// named after their items, one shown: the one in use), each in the sea before the pier with three seats;
		/// a boat sails off to sea on a trip; and the broken-boat dialog's prefab (Resources/Dialog/DialogFisheryBoatBroken:
		/// the boat's picture and its hint's icon). Returns the parts the scene's links fill.
		/// </summary>
		private static List<Component> AddFisheryHarbour(FisheryController controller, GameObject prefabs)
		{
			GameObject broken = Child(prefabs, "DialogFisheryBoatBroken", Vector3.zero);
			DialogFisheryBoatBroken brokenDialog = broken.AddComponent<DialogFisheryBoatBroken>();
			AddIcon(Child(broken, "BoatSprite", Vector3.zero));
			AddIcon(Child(Child(broken, "Hint", Vector3.zero), "Sprite", Vector3.zero));
			// Its price, what the repair takes: the repair time (SetTimer's Info/Time/CounterFont).
			Set(brokenDialog, "m_Price", AddPopupText(Child(Child(broken, "Info", Vector3.zero), "Time", Vector3.zero), "CounterFont"));
			UIController.MakePlaceholder(brokenDialog);
			EngineHost.RegisterPrefab("Dialog/DialogFisheryBoatBroken", broken);

			List<Component> parts = new List<Component>();
			Vector2 cell = MapControllerConstant.FIRST_ORIGIN + MapControllerConstant.STEP_X * 10f;
			GameObject locator = Child(controller.gameObject, "HarborLocator", new Vector3(cell.x, cell.y, 0f));
			GameObject harbour = Child(locator, "FisheryHarbor", Vector3.zero);
			Set(controller, "m_HarborLocator", locator);
			Set(controller, "m_FisheryHarbor", harbour);
			AddBrokenHarbour(controller, locator);
			FisheryManager manager = Child(harbour, "FisheryManager", Vector3.zero).AddComponent<FisheryManager>();
			manager.m_EntryCoord = new Vector2Int(10, 0);
			manager.m_BoatRouteParam.entryPoint = Vector3.zero;
			manager.m_BoatRouteParam.lastPoint = new Vector3(4f, -2f, 0f);
			controller.m_FisheryManager = manager;
			parts.Add(manager);
			foreach (string name in new string[] { "FISHERYBOAT1", "FISHERYBOAT2", "FISHERYBOAT3" })
			{
				GameObject boatObject = Child(manager.gameObject, name, new Vector3(6f, -2.5f, -1f));
				boatObject.AddComponent<BoxCollider>().size = new Vector3(3f, 2f, 1f);
				FisheryBoat boat = boatObject.AddComponent<FisheryBoat>();
				boat.m_Boat = Child(boatObject, "Boat", Vector3.zero);
				boat.m_Boat.AddComponent<exSprite>();
				boat.m_OriginPosition = boatObject.transform.localPosition;
				boat.m_OutSidePosition = new Vector3(-12f, -8f, -1f);
				for (int i = 0; i < 3; i++)
				{
					FisheryBoat.RouteParamChild seat = new FisheryBoat.RouteParamChild();
					seat.landingPoint = new Vector3(-0.5f + i * 0.5f, 0.3f, 0f);
					seat.actionPoint = seat.landingPoint;
					boat.m_Route.Add(seat);
				}
				boatObject.SetActive(false);
				parts.Add(boat);
			}
			return parts;
		}

		// ---- end of the fishery harbour (h23c) ----

		/// <summary>The float's buoy: it drops in (WaveObject) with its shadow, and bobs; it makes no ripples.</summary>
		private static Buoy AddBuoy(GameObject fishingFloat)
		{
			GameObject root = Child(fishingFloat, "Buoy", Vector3.zero);
			Buoy buoy = root.AddComponent<Buoy>();
			Set(buoy, "WaveObject", Child(root, "WaveObject", Vector3.zero));
			GameObject shadow = Child(root, "Shadow", Vector3.zero);
			shadow.AddComponent<exSprite>();
			Set(buoy, "Shadow", shadow);
			Set(buoy, "Mask", Child(root, "Mask", Vector3.zero));
			Set(buoy, "Ripple", Child(root, "Ripple", Vector3.zero));
			Set(buoy, "SubRipple", Child(root, "SubRipple", Vector3.zero));
			Set(buoy, "RipplePosition", new Vector3[0]);
			Set(buoy, "SubRipplePosition", new Vector3[0]);
			return buoy;
		}

		/// <summary>
		/// The bait popup (a UI popup that follows the fishing spot): a page of bait buttons, each the item's icon
		/// and count (a tap on one casts with it: TapStart/TapEnd), on its background.
		/// </summary>
		private static FishingPopup AddBaitPopup(GameObject ui, GameObject prefabs)
		{
			GameObject item = Child(prefabs, "BeanPopupItem", Vector3.zero);
			item.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
			ButtonManager button = item.AddComponent<ButtonManager>();
			Set(button, "m_PressedMethod", "TapStart");
			Set(button, "m_ReleasedMethod", "TapEnd");
			BeanPopupItem popupItem = item.AddComponent<BeanPopupItem>();
			GameObject icon = Child(item, "Icon", Vector3.zero);
			icon.AddComponent<MeshRenderer>();
			Set(popupItem, "m_Icon", icon.AddComponent<exSprite>());
			Set(popupItem, "m_Count", AddText(item, "Count", new Vector3(30f, -30f, -1f)));
			Set(popupItem, "m_CountBackground", Child(item, "CountBackground", new Vector3(30f, -30f, 0f)).AddComponent<exSpriteBorder>());
			Set(popupItem, "m_ButtonManager", button);

			GameObject popupObject = Child(ui, "FishingPopup", new Vector3(0f, 0f, -10f));
			popupObject.AddComponent<Animation>();
			FishingPopup popup = popupObject.AddComponent<FishingPopup>();
			SetBase(popup, "m_BeanPopupItemPrefab", popupItem);
			SetBase(popup, "m_BeanPopupItemBox", Child(popupObject, "ItemBox", Vector3.zero).transform);
			SetBase(popup, "m_Background", Child(popupObject, "Background", new Vector3(0f, 0f, 1f)).AddComponent<exSprite>());
			SetBase(popup, "m_ArrowBack", Child(popupObject, "ArrowBack", new Vector3(-200f, 0f, 0f)).AddComponent<exSprite>());
			SetBase(popup, "m_ArrowNext", Child(popupObject, "ArrowNext", new Vector3(200f, 0f, 0f)).AddComponent<exSprite>());
			return popup;
		}

		/// <summary>
		/// The popups over the island's objects that a tap opens (TouchController's): the items' popup, a bean popup of
		/// the bait popup's item buttons, and the fruit tree's, whose one button is its watering can.
		/// </summary>
		private static void AddIslandPopups(GameObject ui, GameObject prefabs, TouchController touch)
		{
			GameObject popupObject = Child(ui, "IslandItemPopup", new Vector3(0f, 0f, -10f));
			popupObject.AddComponent<Animation>();
			touch.m_ItemPopup = popupObject.AddComponent<IslandItemPopup>();
			SetBase(touch.m_ItemPopup, "m_BeanPopupItemPrefab", prefabs.transform.Find("BeanPopupItem").GetComponent<BeanPopupItem>());
			SetBase(touch.m_ItemPopup, "m_BeanPopupItemBox", Child(popupObject, "ItemBox", Vector3.zero).transform);
			SetBase(touch.m_ItemPopup, "m_Background", Child(popupObject, "Background", new Vector3(0f, 0f, 1f)).AddComponent<exSprite>());
			SetBase(touch.m_ItemPopup, "m_ArrowBack", Child(popupObject, "ArrowBack", new Vector3(-200f, 0f, 0f)).AddComponent<exSprite>());
			SetBase(touch.m_ItemPopup, "m_ArrowNext", Child(popupObject, "ArrowNext", new Vector3(200f, 0f, 0f)).AddComponent<exSprite>());
			// The view goes to two units above the tapped object, so that the items laid out above it (the first row up to
			// 330 pixels) stay on the screen.
			SetBase(touch.m_ItemPopup, "m_CameraMoveOffset", new Vector2(0f, 2f));
			GameObject treePopup = Child(ui, "TreePopup", new Vector3(0f, 0f, -10f));
			treePopup.SetActive(false);
			AddPopupButton(treePopup, "WateringCan", new Vector3(-137f, 130f, -1f));
			touch.m_TreePopup = treePopup.AddComponent<TreePopup>();
		}

		/// <summary>
		/// The repaired cave's explorer house (a tap on its collider: ExplorerController.OnTapHouse) and its popup of the
		/// explorer's tools, made as the bait popup is (its item buttons are the bait popup's template).
		/// </summary>
		private static void AddExplorerHouse(ExplorerController explorer, FishingPopup baitPopup, GameObject ui)
		{
			GameObject house = Child(explorer.gameObject, "ExplorerHouse", Vector3.zero);
			house.AddComponent<BoxCollider>().size = new Vector3(4f, 3f, 1f);
			house.AddComponent<exSprite>();
			Set(explorer, "m_ExplorerHouse", house);
			GameObject popupObject = Child(ui, "ExplorerPopup", new Vector3(0f, 0f, -10f));
			popupObject.AddComponent<Animation>();
			ExplorerPopup popup = popupObject.AddComponent<ExplorerPopup>();
			SetBase(popup, "m_BeanPopupItemPrefab", typeof(BeanPopupBase).GetField("m_BeanPopupItemPrefab", FIELDS).GetValue(baitPopup));
			SetBase(popup, "m_BeanPopupItemBox", Child(popupObject, "ItemBox", Vector3.zero).transform);
			SetBase(popup, "m_Background", Child(popupObject, "Background", new Vector3(0f, 0f, 1f)).AddComponent<exSprite>());
			SetBase(popup, "m_ArrowBack", Child(popupObject, "ArrowBack", new Vector3(-200f, 0f, 0f)).AddComponent<exSprite>());
			SetBase(popup, "m_ArrowNext", Child(popupObject, "ArrowNext", new Vector3(200f, 0f, 0f)).AddComponent<exSprite>());
			Set(explorer, "m_Popup", popup);
		}

		/// <summary>
		/// The island's sky and roof: clouds drifting on their looped clip (Cloud plays it from a random point) and the
		/// weathercock, which turns in the gusts it draws.
		/// </summary>
		private static void AddSkyParts()
		{
			GameObject sky = Child(null, "Sky", Vector3.zero);
			Vector3[] clouds = new Vector3[] { new Vector3(-45f, 12f, 20f), new Vector3(-20f, 16f, 20f), new Vector3(5f, 10f, 20f) };
			for (int i = 0; i < clouds.Length; i++)
			{
				GameObject cloud = Child(sky, "Cloud" + i, clouds[i]);
				cloud.AddComponent<exSprite>();
				Animation animation = cloud.AddComponent<Animation>();
				AnimationClip clip = new AnimationClip { length = 60f };
				clip.wrapMode = WrapMode.Loop;
				animation.AddClip(clip, "CloudMove");
				Set(cloud.AddComponent<Cloud>(), "animeName", "CloudMove");
			}
			GameObject weatherCock = Child(sky, "WeatherCock", new Vector3(-24f, 6f, 0f));
			weatherCock.AddComponent<exSprite>();
			weatherCock.AddComponent<WeatherCock>();
		}

		/// <summary>A fish as its prefab holds it: its movers, its shadow (a skinned picture with bones), body, name plate and ripple.</summary>
		private static Fish AddFishPrefab(GameObject prefabs)
		{
			GameObject root = Child(prefabs, "Fish", Vector3.zero);
			GameObject shadow = Child(root, "Shadow", Vector3.zero);
			shadow.AddComponent<MeshFilter>();
			FishShadowAnimeSprite shadowSprite = shadow.AddComponent<FishShadowAnimeSprite>();
			exAtlas atlas = ScriptableObject.CreateInstance<exAtlas>();
			atlas.elements = new exAtlas.Element[] { new exAtlas.Element() { name = "fish_shadow", coords = new Rect(0f, 0f, 1f, 1f), width = 1f, height = 1f } };
			Set(shadowSprite, "atlas", atlas);
			Set(shadowSprite, "textureName", "fish_shadow");
			Set(shadowSprite, "widthPartition", 2);
			Set(shadowSprite, "heightPartition", 4);
			FishShadow fishShadow = shadow.AddComponent<FishShadow>();
			AddText(root, "NamePlate", Vector3.zero);
			GameObject ripple = Child(root, "Ripple", Vector3.zero);

			root.AddComponent<LookToFront>();
			root.AddComponent<FishMover2>();
			root.AddComponent<FishMover5>().enabled = false;
			FishMover7 fightMover = root.AddComponent<FishMover7>();
			Set(fightMover, "rippleParticle", ripple.AddComponent<ParticleEmitter>());
			fightMover.enabled = false;
			FishShake shake = root.AddComponent<FishShake>();
			shake.enabled = false;
			Fish fish = root.AddComponent<Fish>();
			Set(fish, "body", Child(root, "Body", Vector3.zero).AddComponent<exSprite>());
			fish.shadow = fishShadow;
			Set(fish, "jump", root.AddComponent<FishJump>());
			Set(fish, "shake", shake);
			Set(fish, "ripple", ripple);
			Set(fish, "anchorDefines", new Fish.AnchorDef[0]);
			return fish;
		}

		/// <summary>The fight circle's prefab: its rings, the points that fly to the gauge, its particles.</summary>
		private static FishingCircleController AddCirclePrefab(GameObject prefabs)
		{
			GameObject root = Child(prefabs, "FishingCircle", Vector3.zero);
			GameObject list = Child(root, "CircleList", Vector3.zero);
			list.AddComponent<Animation>();
			Child(list, "Ring", Vector3.zero);
			GameObject points = Child(root, "Points", Vector3.zero);
			Child(points, "Point", Vector3.zero);
			Child(root, "Circle", Vector3.zero);
			Child(root, "HitParticle", Vector3.zero).AddComponent<ParticleEmitter>();
			FishingCircleController circle = root.AddComponent<FishingCircleController>();
			Set(circle, "Points", points.transform);
			Set(circle, "PointObject", Child(prefabs, "PointObject", Vector3.zero).AddComponent<PointAnimation>());
			Type difficultType = typeof(FishingCircleController).GetNestedType("FishDifficult", BindingFlags.NonPublic);
			Array difficults = Array.CreateInstance(difficultType, 1);
			difficults.SetValue(Activator.CreateInstance(difficultType, true), 0);
			Set(circle, "difficults", difficults);
			circle.extendPointArea = new Vector3[0];
			return circle;
		}

		/// <summary>
		/// The prefab (Resources/&lt;ObjectName&gt;) of an item whose own component needs parts of its prefab: a field
		/// (FieldManager), an obstacle tree (ObstacleTreeManager), a rock (RockManager), a processing facility
		/// (ProcessingFacilityManager with its facility id), a flower bed (FlowerBedManager), a fruit tree (TreeManager
		/// with its fruits), an animal pen (DomesticAnimalManager), the mission board (MissionBoard), the goddess statue
		/// (RockStarGenerator), the accessory shop (AmuseBuildingManager), the facility enhancer (FacilityEnhancer), the flower book (FlowerDictionary), an event's reward (EventBreedManager of its event) and a decoration whose class is named
		/// after it (its DecopartsManager, also on a facility or reward of that name). Its template holds the item's
		/// picture, collider (as big as its cells) and ObjectManager, with those components, whose parts Link makes;
		/// null for any other item.
		/// </summary>
		private static Component AddItemPrefab(GameObject prefabs, ItemListParam.InnerClass item)
		{
			string name = item.ObjectName.ToString();
			Type type = null;
			switch (item.ItemList)
			{
				case ItemList.FIELD:
					type = typeof(FieldManager);
					break;
				case ItemList.TREE1:
				case ItemList.TREE2:
				case ItemList.TREE3:
				case ItemList.TREEBIG5:
					type = typeof(ObstacleTreeManager);
					break;
				case ItemList.ROCK:
				case ItemList.ROCKBIG5:
				case ItemList.ROCKSTAR:
					type = typeof(RockManager);
					break;
				case ItemList.FLOWERBED:
					type = typeof(FlowerBedManager);
					break;
				case ItemList.CHICKENCOOP:
				case ItemList.APIARY:
				case ItemList.COWPASTURE:
				case ItemList.PIGPEN:
					type = typeof(DomesticAnimalManager);
					break;
				case ItemList.MISSIONBOARD:
					type = typeof(MissionBoard);
					break;
				case ItemList.GODDESSSTATUES:
					type = typeof(RockStarGenerator);
					break;
				case ItemList.ACCESSORYSHOP:
					type = typeof(AmuseBuildingManager);
					break;
				case ItemList.FACILITYENHANCER:
					type = typeof(FacilityEnhancer);
					break;
				case ItemList.FLORISTFLOWERBOOK:
					type = typeof(FlowerDictionary);
					break;
				default:
					if (FacilityUtil.IsFacilityItem(item.ItemList))
					{
						type = typeof(ProcessingFacilityManager);
					}
					else if (ItemUtility.IsTreeItem(item.ItemList))
					{
						type = typeof(TreeManager);
					}
					else if (item.ShopType == ShopType.EVENTBREED)
					{
						type = typeof(EventBreedManager);
					}
					break;
			}
			Type decoType = typeof(DecopartsManager).Assembly.GetTypes().FirstOrDefault(t => typeof(DecopartsManager).IsAssignableFrom(t) && !t.IsAbstract
				&& string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
			if (type == null && item.ShopType == ShopType.DECORATION)
			{
				type = decoType;
			}
			if (type == null)
			{
				return null;
			}
			GameObject template = Child(prefabs, name, Vector3.zero);
			exSprite sprite = template.AddComponent<exSprite>();
			// The picture's mesh, about its foot: as wide and high as its cells' edge.
			int edge = Mathf.CeilToInt(Mathf.Sqrt(item.DiamondSide));
			template.AddComponent<MeshCollider>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(edge * 2f, edge * 2f, 1f)) };
			ObjectManager objManager = template.AddComponent<ObjectManager>();
			Component part = template.AddComponent(type);
			if (decoType != null && decoType != type)
			{
				template.AddComponent(decoType);
			}
			RockManager rock = part as RockManager;
			if (rock != null)
			{
				rock.m_ObjectManager = objManager;
				rock.m_ThisSprite = sprite;
				rock.m_RockType = item.ItemList == ItemList.ROCKSTAR ? RockManager.RockType.STAR
					: (item.ItemList == ItemList.ROCKBIG5 ? RockManager.RockType.OBSTRACLE_BIG : RockManager.RockType.OBSTRACLE);
				if (rock.m_RockType == RockManager.RockType.STAR)
				{
					// A broken star rock shows its present (the item's icon), tapped on its own.
					rock.m_LocalPresent = Child(template, "LocalPresent", new Vector3(0f, 1f, -1f));
					rock.m_LocalPresent.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1f);
					rock.m_LocalPresent.SetActive(false);
					rock.m_LocalItem = AddIcon(Child(template, "LocalItem", new Vector3(0f, 1f, -1.5f))).GetComponent<ItemIconSprite>();
				}
			}
			ObstacleTreeManager tree = part as ObstacleTreeManager;
			if (tree != null)
			{
				tree.m_ThisSprite = sprite;
			}
			ProcessingFacilityManager facility = part as ProcessingFacilityManager;
			if (facility != null)
			{
				facility.m_ProcessingFacilityId = (int)Enum.Parse(typeof(FACILITY_ID), name);
			}
			TreeManager fruitTree = part as TreeManager;
			if (fruitTree != null)
			{
				AddFruitTreeParts(prefabs, fruitTree);
			}
			DomesticAnimalManager pen = part as DomesticAnimalManager;
			if (pen != null)
			{
				// The pen's animal and what it gives: the chicken's egg, the bee's honey, the cow's milk, the pig's pork.
				pen.m_AnimalType = item.ItemList == ItemList.CHICKENCOOP ? DomesticAnimalManager.AnimalType.CHICKEN
					: item.ItemList == ItemList.APIARY ? DomesticAnimalManager.AnimalType.BEE
					: item.ItemList == ItemList.COWPASTURE ? DomesticAnimalManager.AnimalType.COW : DomesticAnimalManager.AnimalType.PIG;
				ItemList[] products = new ItemList[] { ItemList.EGG, ItemList.HONEY, ItemList.MILK, ItemList.PORK };
				pen.m_GrowItem = new ItemListProperty(products[(int)pen.m_AnimalType]);
				AddPenParts(prefabs, template, pen);
			}
			AmuseBuildingManager amuse = part as AmuseBuildingManager;
			if (amuse != null)
			{
				AddAmuseAdBalloon(template, amuse);
			}
			RockStarGenerator statue = part as RockStarGenerator;
			if (statue != null)
			{
				// The statue shakes and its tap counter pops (their animations); its caution rises as a field text.
				Set(statue, "m_AnimateTarget", Child(template, "AnimateTarget", Vector3.zero));
				((GameObject)typeof(RockStarGenerator).GetField("m_AnimateTarget", FIELDS).GetValue(statue)).AddComponent<Animation>();
				TextMeshHelper counter = AddText(template, "Counter", new Vector3(0f, 3f, -1f));
				counter.gameObject.AddComponent<Animation>();
				Set(statue, "m_CounterHelper", counter);
				Set(statue, "m_CounterMesh", counter.gameObject.AddComponent<TextMesh>());
				GameObject caution = Child(prefabs, "StatueCautionText", Vector3.zero);
				caution.AddComponent<FieldText>();
				Set(statue, "m_FieldCautionText", caution);
			}
			EventBreedManager breed = part as EventBreedManager;
			if (breed != null)
			{
				breed.m_EventType = (EventBreedManager.EventType)item.EventId;
			}
			DecopartsManager deco = template.GetComponent<DecopartsManager>();
			if (deco != null)
			{
				FillEntryPoints(deco);
				// Its picture and its parts (its objects) are animated: each holds its animation.
				template.AddComponent<Animation>();
				foreach (FieldInfo field in deco.GetType().GetFields(FIELDS))
				{
					if (field.FieldType == typeof(GameObject) && field.GetValue(deco) as GameObject == null && field.DeclaringType != typeof(DecopartsManager)
						&& (field.IsPublic || Attribute.IsDefined(field, typeof(SerializeField))) && field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) < 0)
					{
						GameObject piece = Child(template, field.Name.StartsWith("m_") ? field.Name.Substring(2) : field.Name, Vector3.zero);
						piece.AddComponent<Animation>();
						field.SetValue(deco, piece);
					}
				}
			}
			if (deco != null && deco.GetType().GetField("param1") != null)
			{
				// A trampoline's prefab sets its spring (param1 to param6): the pull down in the air, the spring under the
				// rest height, the push back up, and how far and how much it squashes; without them a bounce never ends.
				float[] spring = new float[] { -20f, -400f, 60f, -1f, 0.3f, 0.5f };
				for (int i = 0; i < spring.Length; i++)
				{
					Set(deco, "param" + (i + 1), spring[i]);
				}
			}
			if (deco is WhiteBench)
			{
				// The white bench's prefab sets the state its cats sit in (its own, not the plain bench's).
				Set(deco, "changeState", CharacterState.Decoparts_WhiteBench);
			}
			EngineHost.RegisterPrefab(name, template);
			return part;
		}

		/// <summary>
		/// A decoration's points the prefab leaves empty, in one rule, where its serialized lists are all lists of points,
		/// times or sounds (a list of routes or parts can't be made up): its entry points are the middles of the four cells
		/// beside its cell's edges (the object stands on its cell's lower corner), where the walking cats step, at their
		/// depth; each other list of points (where a cat sits, lies, jumps) has as many, half-way in to the cell's middle
		/// (its edges' middles) and just in front of it, each list of times as many, and each list of sounds the common
		/// tap. A cat that has used it leaves on an entry point: it waits ten seconds (extraUseInterval; the stepping
		/// stones and hurdles keep a cat off themselves as long) before it takes a decoration again, not at once.
		/// </summary>
		private static void FillEntryPoints(DecopartsManager deco)
		{
			Vector3[] entries = new Vector3[] { new Vector3(2f, 0f, 0f), new Vector3(-2f, 0f, 0f), new Vector3(2f, 2f, 2f), new Vector3(-2f, 2f, 2f) };
			List<FieldInfo> fields = new List<FieldInfo>();
			for (Type type = deco.GetType(); type != typeof(DecopartsManager); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(FIELDS | BindingFlags.DeclaredOnly))
				{
					if (field.IsPublic || Attribute.IsDefined(field, typeof(SerializeField)))
					{
						fields.Add(field);
					}
				}
			}
			if (fields.Any(f => (f.FieldType.IsArray || typeof(System.Collections.IList).IsAssignableFrom(f.FieldType))
				&& f.FieldType != typeof(Vector3[]) && f.FieldType != typeof(float[]) && f.FieldType != typeof(List<SoundManager.SE>)))
			{
				return;
			}
			deco.extraUseInterval = 10;
			foreach (FieldInfo field in fields)
			{
				System.Collections.ICollection points = field.GetValue(deco) as System.Collections.ICollection;
				if (points != null && points.Count > 0)
				{
					continue;
				}
				if (field.FieldType == typeof(Vector3[]))
				{
					bool entry = field.Name.IndexOf("entry", StringComparison.OrdinalIgnoreCase) >= 0;
					field.SetValue(deco, entries.Select(e => entry ? e : new Vector3(e.x * 0.5f, (e.y + 1f) * 0.5f, -0.1f)).ToArray());
				}
				else if (field.FieldType == typeof(float[]))
				{
					// Its times and timings, one a point: a second, or the whole way.
					field.SetValue(deco, entries.Select(e => 1f).ToArray());
				}
				else if (field.FieldType == typeof(List<SoundManager.SE>))
				{
					field.SetValue(deco, new List<SoundManager.SE> { SoundManager.SE.CommonTap });
				}
			}
		}

		/// <summary>A picture of an atlas (blank), drawn by its renderer, as a prefab's sprites that change their picture are.</summary>
		private static exSprite AtlasSprite(GameObject obj)
		{
			exSprite sprite = obj.GetComponent<exSprite>() ?? obj.AddComponent<exSprite>();
			obj.AddComponent<MeshRenderer>();
			sprite.SetSprite(ScriptableObject.CreateInstance<exAtlas>(), -1, false);
			return sprite;
		}

		/// <summary>
		/// A pen's parts (as its prefab holds them): its animals (as many as the pen takes, hidden until they come,
		/// each with its collider and its "feed me" bubble), the points they walk between, the icons of the items
		/// waiting to be taken, the experience stars and the got-item effect.
		/// </summary>
		private static void AddPenParts(GameObject prefabs, GameObject template, DomesticAnimalManager pen)
		{
			int max = pen.m_AnimalMax[(int)pen.m_AnimalType];
			pen.m_AnimalsObject = Child(template, "Animals", new Vector3(0f, 0f, -1f));
			for (int i = 0; i < max; i++)
			{
				GameObject animalObject = Child(pen.m_AnimalsObject, "Animal" + i, Vector3.zero);
				AtlasSprite(animalObject);
				animalObject.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 1f);
				AnimalManager animal = animalObject.AddComponent<AnimalManager>();
				animal.m_ProperId = i;
				animal.m_AnimalType = (CreatureManager.CreatureType)pen.m_AnimalType;
				animal.m_PopUp = Child(animalObject, "PopUp", new Vector3(0f, 1f, -0.5f));
				animal.m_PopUp.SetActive(false);
				animalObject.SetActive(false);
			}
			Vector2[] points = new Vector2[max * 2];
			for (int i = 0; i < points.Length; i++)
			{
				points[i] = new Vector2((i % 4) * 0.6f - 0.9f, (i / 4) * 0.5f - 0.6f);
			}
			Set(pen, "points", points);
			pen.m_CompletionItem = new GameObject[max];
			pen.m_ExpStarList = new GameObject[max];
			for (int i = 0; i < max; i++)
			{
				pen.m_CompletionItem[i] = AddIcon(Child(template, "CompletionItem" + i, new Vector3(i * 0.5f - 1f, 2f, -2f)));
				pen.m_CompletionItem[i].SetActive(false);
				pen.m_ExpStarList[i] = Child(template, "ExpStar" + i, new Vector3(0f, 2f, -2f));
				pen.m_ExpStarList[i].AddComponent<exSprite>();
				pen.m_ExpStarList[i].AddComponent<EX2D_AlphaAnimation>();
				pen.m_ExpStarList[i].AddComponent<ExperienceStar>();
				pen.m_ExpStarList[i].SetActive(false);
			}
			pen.m_GetItem = GetItemTemplate(prefabs);
		}

		/// <summary>The item that flies to the shutter when got (one template for all).</summary>
		private static GameObject GetItemTemplate(GameObject prefabs)
		{
			Transform getItem = s_Prefabs.Find("GetItem");
			if (getItem == null)
			{
				getItem = AddIcon(Child(prefabs, "GetItem", Vector3.zero)).transform;
				Child(getItem.gameObject, "UIGetItemOption", Vector3.zero).AddComponent<exSprite>();
				Child(getItem.gameObject, "BackLight", Vector3.zero).AddComponent<exSprite>();
				Child(getItem.gameObject, "Particle", Vector3.zero);
				getItem.gameObject.AddComponent<UIGetItemAnimation>();
			}
			return getItem.gameObject;
		}

		/// <summary>The experience star that flies to the UI's experience gauge (one template for all).</summary>
		private static GameObject UIStarTemplate(GameObject prefabs)
		{
			Transform uiStar = s_Prefabs.Find("UIExpStar");
			if (uiStar == null)
			{
				uiStar = Child(prefabs, "UIExpStar", Vector3.zero).transform;
				uiStar.gameObject.AddComponent<exSprite>();
				UIController.MakePlaceholder(uiStar.gameObject.AddComponent<UIExpStarAnimation>());
			}
			return uiStar.gameObject;
		}

		/// <summary>
		/// A fruit tree's parts (as the banana tree's prefab holds them): its trunk, root and shadow pictures, the star
		/// particles, and its eight fruits above it, each tapped on its own (FruitManager) and flying to the shutter as
		/// a got item (one template for all trees).
		/// </summary>
		private static void AddFruitTreeParts(GameObject prefabs, TreeManager tree)
		{
			string fruitName = tree.name.Replace("TREE", string.Empty);
			ItemList fruit = (ItemList)Enum.Parse(typeof(ItemList), fruitName);
			tree.m_TreeId = (int)Enum.Parse(typeof(TreeManager.ID), fruitName);
			tree.m_GrowItem = new ItemListProperty(fruit);
			string texture = fruitName.ToLowerInvariant();
			tree.m_Texture1Name = texture + "_tree01";
			tree.m_Texture2Name = texture + "_tree02";
			tree.m_Texture3Name = texture + "_tree03";
			tree.m_RootDieTextureName = texture + "_root_die";
			tree.m_FlowerTextureName = texture + "_flower";
			tree.m_FruitTextureName = texture + "_fruit";
			tree.m_ThisSprite = AtlasSprite(tree.gameObject);
			tree.m_Root = AtlasSprite(Child(tree.gameObject, "Root", Vector3.zero));
			tree.m_Shadow = AtlasSprite(Child(tree.gameObject, "Shadow", Vector3.zero));
			tree.m_StarEmitter = Child(tree.gameObject, "Star", Vector3.zero).AddComponent<ParticleEmitter>();
			Transform getItem = GetItemTemplate(prefabs).transform;
			tree.m_RemainingFruits = new int[tree.m_Fruits.Length];
			for (int i = 0; i < tree.m_Fruits.Length; i++)
			{
				GameObject fruitObject = Child(tree.gameObject, "Fruit" + i, new Vector3((i % 4) * 1f - 1.5f, 2.5f + (i / 4) * 1f, -1f));
				tree.m_Fruits[i] = AtlasSprite(fruitObject);
				fruitObject.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 1f);
				FruitManager fruitManager = fruitObject.AddComponent<FruitManager>();
				fruitManager.m_GrowItem = new ItemListProperty(fruit);
				fruitManager.m_GetItem = getItem.gameObject;
				// Its experience star (ExpStar_0), which the fruit taken sends to the gauge.
				Child(fruitObject, "ExpStar_0", Vector3.zero).AddComponent<ExperienceStar>().m_UIStarObj = UIStarTemplate(prefabs);
			}
		}

		public static void SwitchFriendIsland()
		{
			// The services stand on a root of their own, since the loader goes once the island is up.
			AddServices(Child(null, "Services", TITLE_ORIGIN));
			// The keeper of the downloadable resources, which the loader asks for the second island's before the island
			// (with its own, which then goes as a second one) is up.
			new GameObject("ResourceManager").AddComponent<ResourceManager>();
			Camera camera = AddCamera("LoadCamera", TITLE_ORIGIN + new Vector3(0f, 0f, -10f), 5f);
			// The meter is made first and apart, so that it wakes (its parts made) before the loader sets it.
			LoadingMeter meter = Child(null, "LoadingMeter", TITLE_ORIGIN + new Vector3(0f, -3f, -1f)).AddComponent<LoadingMeter>();
			GameObject root = Child(null, "SwitchFriendIsland", TITLE_ORIGIN);
			root.AddComponent<BackGroundAnimation>();
			GameObject prefabs = Child(root, "Prefabs", Vector3.zero);
			prefabs.SetActive(false);
			FriendIslandSwitch loader = root.AddComponent<FriendIslandSwitch>();
			Set(loader, "useMaterials", new Material[0]);
			Set(loader, "loadingMeter", meter);
			Set(loader, "shootingStar", AddShootingStars(root, prefabs, camera));
			Set(loader, "m_loadCamera", camera);
			AddOpeningSecond(prefabs, camera);
		}

		/// <summary>
		/// The second island's opening story (Resources/OpeningSecond), which the loader shows the first time the
		/// player's own second island is entered: four pictures told by the star, a tap a caption, then its fall.
		/// </summary>
		private static void AddOpeningSecond(GameObject prefabs, Camera camera)
		{
			GameObject template = Child(prefabs, "OpeningSecond", Vector3.zero);
			Animation animation = template.AddComponent<Animation>();
			animation.AddClip(new AnimationClip { length = 3f }, "Fall");
			animation.AddClip(new AnimationClip { length = 1.5f }, "Fall2");
			OpeningSecond opening = template.AddComponent<OpeningSecond>();
			MeshFilter bg = Child(template, "Bg", new Vector3(0f, 0f, 10f)).AddComponent<MeshFilter>();
			bg.sharedMesh = new Mesh { colors32 = new Color32[] { Color.white, Color.white } };
			MeshRenderer bgRenderer = bg.gameObject.AddComponent<MeshRenderer>();
			bgRenderer.sharedMaterial = new Material((Shader)null);
			GameObject storyBox = Child(template, "StoryBox", Vector3.zero);
			Transform[] stories = new Transform[4];
			Color32[] colors = new Color32[stories.Length * 2];
			for (int i = 0; i < stories.Length; i++)
			{
				stories[i] = Child(storyBox, "Story" + i, new Vector3(i * 12f, 0f, 0f)).transform;
				stories[i].gameObject.AddComponent<exSprite>();
				colors[i * 2] = new Color32((byte)(20 + i * 30), 30, 90, 255);
				colors[i * 2 + 1] = new Color32((byte)(60 + i * 30), 90, 160, 255);
			}
			GameObject star = Child(template, "Star", new Vector3(4f, 3f, -1f));
			star.AddComponent<Animation>();
			Child(star, "starDustParticle", Vector3.zero).AddComponent<ParticleEmitter>();
			Star starBody = Child(star, "StarBody", Vector3.zero).AddComponent<Star>();
			starBody.gameObject.AddComponent<exSprite>();
			starBody.gameObject.AddComponent<BoxCollider>();
			AddPath(template, "StarIn", new Vector3(8f, 6f, -1f), new Vector3(4f, 3f, -1f));
			AddPath(template, "StarFall", new Vector3(4f, 3f, -1f), new Vector3(0f, -8f, -1f));
			Set(opening, "m_bgRenderer", bgRenderer);
			Set(opening, "bgMeshFilter", bg);
			Set(opening, "storyBox", storyBox.transform);
			Set(opening, "stories", stories);
			Set(opening, "colorTable", colors);
			Set(opening, "pictureFadeInColor", new Color32(0, 0, 0, 255));
			Set(opening, "star", star.transform);
			exSpriteAnimation starAnime = star.AddComponent<exSpriteAnimation>();
			exSpriteAnimClip starClip = ScriptableObject.CreateInstance<exSpriteAnimClip>();
			starClip.name = "StarAnime";
			starClip.wrapMode = WrapMode.Loop;
			starClip.frameInfos.Add(new exSpriteAnimClip.FrameInfo { length = 0.2f });
			starAnime.animations.Add(starClip);
			Set(opening, "starAnime", starAnime);
			Set(opening, "m_star", starBody);
			Set(opening, "m_storyPictureList", stories.Select(story => (Renderer)story.gameObject.AddComponent<MeshRenderer>()).ToList());
			Set(opening, "textMesh", Child(template, "Text", new Vector3(0f, -3.5f, -2f)).AddComponent<TextMesh>());
			// Its shooting stars' template goes with it (the loader's scene goes before it does).
			GameObject parts = Child(template, "Prefabs", Vector3.zero);
			parts.SetActive(false);
			Set(opening, "shootingStarManager", AddShootingStars(template, parts, camera));
			UIController.MakePlaceholder(opening);
			EngineHost.RegisterPrefab("OpeningSecond", template);
		}

		/// <summary>
		/// What the client talks to the server with, on the loader scene's root: the server is the stand-in on
		/// this machine (Credentials' LOCAL entry).
		/// </summary>
		private static void AddServices(GameObject root)
		{
			Credentials credentials = root.AddComponent<Credentials>();
			credentials.m_hostType = Credentials.HostType.LOCAL;
			root.AddComponent<Drarivan.Networking.HTTP>();
			root.AddComponent<ApiRequester>();
			root.AddComponent<CookieManager>();
			root.AddComponent<HTTPRequest2>();
			root.AddComponent<WebRequest>();
			root.AddComponent<ServerStatusController>();
			root.AddComponent<ServerParameterController>();
			root.AddComponent<SoundManager>();
			// The chat's controller, found by its object's name (YoumeIMController.I); the account take-over at the
			// title already sets its login state.
			new GameObject("YoumeIMController").AddComponent<YoumeIMController>();
			// It keeps itself across scenes (and a second one goes), so it stands alone.
			ShopReceiver shop = new GameObject("ShopReceiver").AddComponent<ShopReceiver>();
			// As the scene holds them, their serialized data objects are there (not null).
			UIController.MakePlaceholder(shop);
			foreach (MonoBehaviour service in root.GetComponents<MonoBehaviour>())
			{
				UIController.MakePlaceholder(service);
			}
		}

		private static ShootingStarManager AddShootingStars(GameObject parent, GameObject prefabs, Camera camera)
		{
			GameObject prefab = Child(prefabs, "ShootingStar", Vector3.zero);
			prefab.AddComponent<exSprite>();
			prefab.AddComponent<MeshRenderer>();
			prefab.AddComponent<BoxCollider>();
			prefab.AddComponent<ParticleAnimator>();
			prefab.AddComponent<ParticleEmitter>();
			ShootingStar shootingStar = prefab.AddComponent<ShootingStar>();
			Set(shootingStar, "sprite", prefab.GetComponent<exSprite>());
			Set(shootingStar, "particleAnimator", prefab.GetComponent<ParticleAnimator>());
			Set(shootingStar, "emitter", prefab.GetComponent<ParticleEmitter>());
			Set(shootingStar, "destroyEmittor", Child(prefab, "Burst", Vector3.zero).AddComponent<ParticleEmitter>());

			GameObject stars = Child(parent, "ShootingStars", Vector3.zero);
			stars.AddComponent<ScreenPlacement>().m_Camera = camera;
			ShootingStarManager manager = stars.AddComponent<ShootingStarManager>();
			Set(manager, "shootingStarPrefab", prefab);
			Set(manager, "generatePositionRect", new Rect(-8f, 2f, 16f, 3f));
			return manager;
		}

		private static Camera AddCamera(string name, Vector3 position, float size)
		{
			Camera camera = Child(null, name, position).AddComponent<Camera>();
			camera.orthographicSize = size;
			Cameras.RemoveAll(c => c == null);
			Cameras.Add(camera);
			return camera;
		}

		/// <summary>
		/// The first island's order shop, standing on cell (12, 5) with its mat where the shop's first level puts it,
		/// and its order line (ShopLineManager, at the shop, so that its cats stand at the shop's local positions as
		/// OrderIsland1CatManager.GetByCoord reads them): the prefabs of an order cat, its character (picture,
		/// collider, blank animations) and its option parts (the MABUTA eyelid). A cat comes from the back of the
		/// land (m_ForSpawnPos), turns (m_ForTurnPos, where a tutorial's cat starts), steps to the cell behind its
		/// waiting spot and then onto it; the first spot is on the mat, the next ones in a row to its front right, as
		/// many as the longest line has visitors (shop level 4's 11 and 3 fishing orders). It leaves by the back turn
		/// to the back spawn.
		/// </summary>
		private static void AddOrderLine(OrderShopPositionManager shop, ShopLineManager line, GameObject prefabs)
		{
			Vector2 shopCell = MapControllerConstant.FIRST_ORIGIN + MapControllerConstant.STEP_X * 12f + MapControllerConstant.STEP_Y * 5f;
			shop.transform.localPosition = new Vector3(shopCell.x, shopCell.y - 1f, 0f);
			line.transform.localPosition = shop.transform.localPosition;
			Vector3 mat = ((Vector3[])typeof(OrderShopPositionManager).GetField("m_ShopMatPosition", FIELDS).GetValue(shop))[0];
			shop.m_Mat = Child(shop.gameObject, "Mat", mat).AddComponent<exSprite>();
			shop.m_Collider = shop.gameObject.AddComponent<MeshCollider>();
			GameObject cat = Child(prefabs, "OrderCat", Vector3.zero);
			cat.AddComponent<OrderIsland1CatManager>();
			GameObject chara = Child(prefabs, "OrderCharacter", Vector3.zero);
			chara.AddComponent<exSprite>();
			exSpriteAnimation anime = chara.AddComponent<exSpriteAnimation>();
			// Its animations (a customer's wait, walk, run and glad, to the front and back) are blank.
			foreach (OrderIsland1Character.AnimationType type in new OrderIsland1Character.AnimationType[] { OrderIsland1Character.AnimationType.WAIT,
				OrderIsland1Character.AnimationType.WALK, OrderIsland1Character.AnimationType.RUN, OrderIsland1Character.AnimationType.GLAD })
			{
				foreach (bool isFront in new bool[] { true, false })
				{
					exSpriteAnimClip clip = ScriptableObject.CreateInstance<exSpriteAnimClip>();
					clip.name = EventArgument.CustomerAnimationName.GetName(EventArgument.EEventType.EET_None, EventArgument.ECustomerType.ECT_None, type, isFront);
					clip.frameInfos.Add(new exSpriteAnimClip.FrameInfo { length = 0.5f });
					anime.animations.Add(clip);
				}
			}
			chara.AddComponent<BoxCollider>();
			chara.AddComponent<OrderIsland1Character>();
			GameObject option = Child(prefabs, "Option", Vector3.zero);
			GameObject eyelid = Child(option, "MABUTA", Vector3.zero);
			eyelid.AddComponent<exSprite>();
			CatOptionManager eyelidOption = eyelid.AddComponent<CatOptionManager>();
			eyelidOption.m_OptionType = CatOptionManager.PartType.SPECIAL;
			eyelidOption.m_OptionParam = CatOptionManager.OptionParam.BOTH;
			eyelidOption.m_OptionName = eyelid.name;
			Set(line, "m_OrderCatPrefab", cat.GetComponent<OrderIsland1CatManager>());
			Set(line, "m_OrderCharacterPrefab", chara.GetComponent<OrderIsland1Character>());
			Set(line, "m_OrderCharacterOptionPrefab", option);
			Vector3 stepX = MapControllerConstant.STEP_X;
			Vector3 stepY = MapControllerConstant.STEP_Y;
			List<Vector3> spots = new List<Vector3>();
			List<Vector3> preSpots = new List<Vector3>();
			for (int i = 0; i < 14; i++)
			{
				spots.Add(CharacterStateBase.NormalizePosition(new Vector3(mat.x, mat.y, 0f) + stepX * i));
				preSpots.Add(CharacterStateBase.NormalizePosition(spots[i] + stepY));
			}
			Set(line, "m_ForTurnPos", CharacterStateBase.NormalizePosition(spots[4] + stepY * 3f));
			Set(line, "m_ForSpawnPos", CharacterStateBase.NormalizePosition(spots[4] + stepY * 7f));
			Set(line, "m_BackTurnPos", CharacterStateBase.NormalizePosition(spots[4] + stepX + stepY * 2f));
			Set(line, "m_BackSpawnPos", CharacterStateBase.NormalizePosition(spots[4] + stepX + stepY * 7f));
			Set(line, "m_VisitorPosition", spots);
			Set(line, "m_VisitorPrePosition", preSpots);
			line.m_AllCats = new List<OrderIsland1CatManager>();
			line.m_WaitCats = new List<OrderIsland1CatManager>();
			line.m_VisitCats = new List<OrderIsland1CatManager>();
			// The open shop's looks, one a shop level: a blank decoration each, and the counter's sprite by name.
			for (int i = 0; i < shop.m_OptionParts.Length; i++)
			{
				shop.m_OptionParts[i] = Child(shop.gameObject, "Option" + i, Vector3.zero);
			}
			string[] textures = new string[shop.m_OptionParts.Length];
			List<exAtlas.Element> elements = new List<exAtlas.Element>();
			for (int i = 0; i < textures.Length; i++)
			{
				textures[i] = "shop_" + i;
				elements.Add(new exAtlas.Element() { name = textures[i], coords = new Rect(0f, 0f, 1f, 1f), width = 1f, height = 1f });
			}
			Set(shop, "m_TextureName", textures);
			exAtlas atlas = ScriptableObject.CreateInstance<exAtlas>();
			atlas.elements = elements.ToArray();
			if (shop.m_ThisSprite == null)
			{
				shop.m_ThisSprite = Child(shop.gameObject, "ThisSprite", Vector3.zero).AddComponent<exSprite>();
			}
			shop.m_ThisSprite.SetSprite(atlas, 0);
		}

		/// <summary>
		/// The second island's cruise ship (Resources/CruiseShip, one prefab for every level): its doors, the point
		/// customers come out at, its wave, flags and particle, and a collider to tap it by.
		/// </summary>
		private static void AddCruiseShip(CruiseShipManager manager, GameObject prefabs)
		{
			GameObject template = Child(prefabs, "CruiseShip", Vector3.zero);
			template.AddComponent<exSprite>();
			template.AddComponent<BoxCollider>();
			CruiseShip ship = template.AddComponent<CruiseShip>();
			ship.DoorOpenObj = Child(template, "DoorOpen", Vector3.zero);
			ship.DoorCloseObj = Child(template, "DoorClose", Vector3.zero);
			ship.DoorPoint = Child(template, "DoorPoint", new Vector3(-1f, -1f, 0f)).transform;
			ship.WaveObj = Child(template, "Wave", Vector3.zero);
			ship.FlagObj = Child(template, "Flag", Vector3.zero);
			ship.FlagNewCustomerObj = Child(template, "FlagNewCustomer", Vector3.zero);
			ship.ParticleObj = Child(template, "Particle", Vector3.zero);
			EngineHost.RegisterPrefab("CruiseShip", template);
			manager.cruiseShipPrefab = new string[] { "CruiseShip", "CruiseShip", "CruiseShip", "CruiseShip", "CruiseShip" };
		}

		/// <summary>The ANIMAL popup over a pen (a UI popup that follows the pen): the feed (its item "Dialog"), its icon and count.</summary>
		private static void AddAnimalPopup(GameObject ui)
		{
			GameObject popupObject = Child(ui, "AnimalPopup", new Vector3(0f, 0f, -10f));
			popupObject.AddComponent<Animation>();
			AnimalPopup popup = popupObject.AddComponent<AnimalPopup>();
			GameObject feed = AddPopupButton(popupObject, "Dialog", new Vector3(-120f, 130f, -1f));
			popup.m_FeedIcon = AddIcon(Child(feed, "Icon", Vector3.zero)).GetComponent<ItemIconSprite>();
			popup.m_FeedCount = AddPopupText(feed, "Count");
			Child(popupObject, "Background", new Vector3(0f, 0f, 1f)).AddComponent<exSprite>();
		}

		/// <summary>
		/// A processing facility's popup (Resources/Dialog/FacilityPopUpEnhance, which ProcessingFacilityUI opens under
		/// the UI): its eight menu buttons (the goods' icons, their lock key with the levels, their count and
		/// background), the four goods panels (bread and the like, flowers, jewels, bait) with their materials, name,
		/// time and cook button, the reserve column's eleven slots, and the close and cook buttons, which call it back.
		/// It stands in front of the UI's buttons (the ruby icon). The item shutter it opens with the materials
		/// (ShutterParentManager) stands in the UI.
		/// </summary>
		private static void AddFacilityPopup(GameObject ui, GameObject prefabs)
		{
			GameObject shutter = Child(ui, "Shutter", Vector3.zero);
			shutter.AddComponent<ShutterParentManager>();
			// The item shutter itself (ShutterNormalManager), which a menu item's choice and its second tap set: its
			// shelf prefab holds three slots, each an item's picture (on its slot) and count.
			GameObject shelf = Child(prefabs, "ShutterShelf", Vector3.zero);
			ShutterShelf.Item[] slots = new ShutterShelf.Item[3];
			for (int i = 0; i < slots.Length; i++)
			{
				GameObject slot = Child(shelf, "Slot" + i, new Vector3(-150f + 150f * i, 0f, 0f));
				slots[i] = new ShutterShelf.Item();
				slots[i].sprite = AtlasSprite(Child(slot, "Sprite", Vector3.zero));
				slots[i].counter = AddPopupText(slot, "Count");
			}
			Set(shelf.AddComponent<ShutterShelf>(), "m_items", slots);
			Set(shutter.AddComponent<ShutterNormalManager>(), "m_ShelfPrefab", shelf.GetComponent<ShutterShelf>());
			GameObject template = Child(prefabs, "FacilityPopUpEnhance", new Vector3(0f, 0f, -10f));
			ProcessingFacilityUI popup = template.AddComponent<ProcessingFacilityUI>();
			popup.m_MenuItemButton = new GameObject[8];
			for (int i = 0; i < popup.m_MenuItemButton.Length; i++)
			{
				GameObject button = AddPopupButton(template, "Button_" + i, new Vector3(-200f + 130f * (i % 4), 300f - 160f * (i / 4), 0f));
				button.AddComponent<exSpriteBorder>();
				button.AddComponent<Animation>();
				button.AddComponent<FacilityButton>();
				AtlasSprite(Child(button, "Item", Vector3.zero));
				GameObject key = Child(button, "Key", Vector3.zero);
				foreach (string level in new string[] { "Star", "Fish" })
				{
					AddPopupText(Child(key, level, Vector3.zero), "Level");
				}
				AddPopupText(button, "ItemCount");
				Child(button, "Bg", Vector3.zero).AddComponent<exSpriteBorder>();
				popup.m_MenuItemButton[i] = button;
			}
			popup.m_Infos = new List<ProcessingFacilityUI.Informations>();
			for (int i = 0; i < 4; i++)
			{
				GameObject panel = Child(template, "Goods" + i, new Vector3(0f, -100f, -1f));
				panel.AddComponent<Animation>();
				ProcessingFacilityUI.Informations info = new ProcessingFacilityUI.Informations();
				info.m_GoodsInfromation = panel;
				info.m_Material = new ItemIconSprite[4];
				for (int k = 0; k < info.m_Material.Length; k++)
				{
					GameObject material = AddIcon(Child(panel, "Material" + k, new Vector3(-150f + 100f * k, 0f, 0f)));
					AddPopupText(material, "Number");
					info.m_Material[k] = material.GetComponent<ItemIconSprite>();
				}
				info.m_ColorPalettes = new FlowerColorPalette[0];
				info.m_TargetName = AddPopupText(panel, "TargetName");
				info.m_TargetTime = AddPopupText(panel, "TargetTime");
				info.m_CookButtonText = AddPopupText(panel, "CookButtonText");
				info.m_CookButtonSprite = AtlasSprite(Child(panel, "CookButtonSprite", Vector3.zero));
				popup.m_Infos.Add(info);
			}
			AddPopupButton(template, "CookButton", new Vector3(300f, -100f, -2f)).AddComponent<CookButtonAnimationManager>();
			AddPopupButton(template, "CloseButton", new Vector3(400f, 300f, -2f));
			popup.m_ReserveFrameList = new exSpriteBorder[11];
			popup.m_ReserveItemList = new exSprite[11];
			popup.m_ReserveEnhanceFrameList = new exSpriteBorder[11];
			for (int i = 0; i < popup.m_ReserveFrameList.Length; i++)
			{
				GameObject frame = Child(template, "ReserveFrame" + i, new Vector3(-450f, 250f - 45f * i, 0f));
				popup.m_ReserveFrameList[i] = frame.AddComponent<exSpriteBorder>();
				popup.m_ReserveItemList[i] = AtlasSprite(Child(frame, "ReserveItem", Vector3.zero));
				popup.m_ReserveItemList[i].gameObject.AddComponent<Animation>();
				popup.m_ReserveEnhanceFrameList[i] = Child(frame, "EnhanceFrame", Vector3.zero).AddComponent<exSpriteBorder>();
			}
			popup.m_ReserveGrowMeter = Child(Child(template, "GrowMeter", Vector3.zero), "Meter", Vector3.zero).AddComponent<exSpriteBorder>();
			GameObject rubyPlate = Child(template, "AddSpace", Vector3.zero);
			popup.m_ReserveAddSpace = rubyPlate;
			popup.m_ReserveAddSpaceRubyFont = AddPopupText(Child(rubyPlate, "Plate", Vector3.zero), "Ruby");
			popup.m_ReserveAddSpaceRubyFont.transform.parent.gameObject.AddComponent<exSpriteBorder>();
			// The enhance button with its level stars (locked and unlocked, five each).
			GameObject enhance = AddPopupButton(Child(template, "Menu", Vector3.zero), "EnhanceButton", new Vector3(300f, 300f, -2f));
			enhance.GetComponent<ButtonManager>().CallBackClass = template;
			ProcessingFacilityUI.EnhanceUI enhanceUI = new ProcessingFacilityUI.EnhanceUI();
			enhanceUI.m_BaseButton = enhance;
			enhanceUI.m_StarWidth = 200f;
			GameObject stars = Child(enhance, "EnhanceLevel", Vector3.zero);
			foreach (string row in new string[] { "StarsLock", "StarsUnlock" })
			{
				GameObject starRow = Child(stars, row, Vector3.zero);
				for (int i = 0; i < 5; i++)
				{
					AtlasSprite(Child(starRow, "Star" + i, Vector3.zero));
				}
			}
			Set(popup, "m_EnhanceUI", enhanceUI);
			popup.m_ReserveAnimation = template.AddComponent<FacilityReserveAnimation>();
			UIController.MakePlaceholder(popup);
			UIController.MakePlaceholder(popup.m_ReserveAnimation);
			template.SetActive(false);
			EngineHost.RegisterPrefab("Dialog/FacilityPopUpEnhance", template);
		}

		/// <summary>
		/// The rod box dialog's parts, where the fishing tutorials find them: the rod list (Menu/FrontPage, whose rods are
		/// copies of its rod button, calling the dialog back, 1.2 of its units apart), the chosen rod's panel (Info: its
		/// casts, repair time, equip and repair buttons) and the close button.
		/// </summary>
		private static void AddFishingRodDialogParts(FishingRodDialog dialog)
		{
			GameObject root = dialog.gameObject;
			dialog.m_Menu = new FishingRodDialog.MenuParts();
			dialog.m_Menu.m_FrontPage = Child(Child(root, "Menu", new Vector3(-250f, 150f, -1f)), "FrontPage", Vector3.zero).transform;
			dialog.m_Menu.m_FrontPage.localScale = new Vector3(100f, 100f, 1f);
			GameObject rodButton = AddDialogButton(root, "RodButton", Vector3.zero);
			rodButton.GetComponent<BoxCollider>().size = new Vector3(2f, 1f, 0.01f);
			dialog.m_RodButtonPrefab = rodButton.GetComponent<ButtonManager>();
			GameObject info = Child(root, "Info", new Vector3(200f, 0f, -1f));
			dialog.m_Info = new FishingRodDialog.InfoParts();
			dialog.m_Info.m_CountText = AddPopupText(info, "CountText");
			dialog.m_Info.m_TimeText = AddPopupText(info, "TimeText");
			dialog.m_Info.m_EquipButton = AddDialogButton(info, "EquipButton", new Vector3(0f, -150f, -1f));
			dialog.m_Info.m_RepairButton = AddDialogButton(info, "RepairButton", new Vector3(0f, -250f, -1f));
			dialog.m_Info.m_EquipButton.GetComponent<ButtonManager>().CallBackClass = root;
			dialog.m_Info.m_RepairButton.GetComponent<ButtonManager>().CallBackClass = root;
			AddDialogButton(root, "CloseButton", new Vector3(450f, 250f, -1f));
		}

		/// <summary>
		/// A facility's enhance dialog (Resources/Dialog/DialogFacilityEnhanceDetail): the facility's name and, where
		/// the facility enhance tutorial finds them (Dialog/Dialog/SelectContents/SubContents), a button for each
		/// ability, named after it, with its cost text.
		/// </summary>
		private static void AddFacilityEnhanceDetailDialog(GameObject prefabs)
		{
			GameObject template = Child(prefabs, "DialogFacilityEnhanceDetail", Vector3.zero);
			FacilityEnhanceDetailDialog dialog = template.AddComponent<FacilityEnhanceDetailDialog>();
			dialog.m_NameText = AddPopupText(template, "NameText");
			GameObject abilities = Child(Child(Child(Child(template, "Dialog", Vector3.zero), "Dialog", Vector3.zero), "SelectContents", Vector3.zero), "SubContents", Vector3.zero);
			foreach (FacilityEnhanceUtil.ABILITY ability in Enum.GetValues(typeof(FacilityEnhanceUtil.ABILITY)))
			{
				GameObject button = AddDialogButton(template, ability.ToString(), new Vector3(-300f + 300f * (int)ability, 0f, -1f));
				button.transform.parent = abilities.transform;
				AddPopupText(button, "Cost");
			}
			UIController.MakePlaceholder(dialog);
			EngineHost.RegisterPrefab("Dialog/DialogFacilityEnhanceDetail", template);
		}

		/// <summary>A button of the facility popup (its size in the UI's pixels), which calls the popup back.</summary>
		private static GameObject AddPopupButton(GameObject popup, string name, Vector3 localPosition)
		{
			GameObject button = Child(popup, name, localPosition);
			button.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
			button.AddComponent<ButtonManager>().CallBackClass = popup;
			return button;
		}

		private static TextMeshHelper AddPopupText(GameObject parent, string name)
		{
			TextMeshHelper text = AddText(parent, name, Vector3.zero);
			text.m_TextMesh = text.gameObject.AddComponent<TextMesh>();
			return text;
		}

		/// <summary>
		/// The order dialog's prefab (Resources/Dialog/DialogShopOrder): each of its lists (the four orders and their
		/// shop slots) holds four blank parts, each an icon in a slot of its own with the icons and count it finds by
		/// name; its other fields are filled as UIController fills a placeholder.
		/// </summary>
		private static void AddShopOrderDialog(GameObject prefabs)
		{
			GameObject template = Child(prefabs, "DialogShopOrder", Vector3.zero);
			ShopOrderDialog dialog = template.AddComponent<ShopOrderDialog>();
			foreach (FieldInfo field in typeof(ShopOrderDialog).GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				Type type = field.FieldType.GetElementType();
				if (type == null || (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)))
				{
					continue;
				}
				if (field.Name == "m_ShopItemCount")
				{
					// An order's item is one part: its icon carries the count and takes the tap (the dialog resets
					// the icon's OrderUserItem).
					field.SetValue(dialog, Array.ConvertAll(dialog.m_ShopItemSprite, sprite => sprite.GetComponent<OrderUserItem>()));
					continue;
				}
				Array parts = Array.CreateInstance(type, 4);
				for (int i = 0; i < parts.Length; i++)
				{
					GameObject part = AddIcon(Child(Child(template, field.Name + i, Vector3.zero), "Part", Vector3.zero));
					AddIcon(Child(part, "Item", Vector3.zero));
					AddIcon(Child(part, "Item_Coin", Vector3.zero));
					TextMeshHelper count = AddText(part, "Count", Vector3.zero);
					if (field.Name == "m_ShopItemSprite")
					{
						part.AddComponent<OrderUserItem>().m_CountText = count;
					}
					parts.SetValue(type == typeof(GameObject) ? part : (part.GetComponent(type) ?? part.AddComponent(type)), i);
				}
				field.SetValue(dialog, parts);
			}
			UIController.MakePlaceholder(dialog);
			// The special presents' information pops up by its clip, with a row for each present: its icon and count.
			dialog.m_SpecialItemInfo.AddComponent<Animation>();
			for (int i = 0; i < 2; i++)
			{
				GameObject row = Child(dialog.m_SpecialItemInfo, "Item_" + i, Vector3.zero);
				AddIcon(Child(row, "ItemIcon", Vector3.zero));
				AddText(row, "ItemCount", Vector3.zero);
			}
			// The reward effect's parts, with the billing spin, renderer and spark it stops.
			UIController.MakePlaceholder(dialog.m_NormalOrderAddMoney);
			dialog.m_NormalOrderAddMoney.m_Billing.AddComponent<Animation>();
			dialog.m_NormalOrderAddMoney.gameObject.AddComponent<MeshRenderer>();
			dialog.m_NormalOrderAddMoney.m_Spark.AddComponent<ParticleEmitter>();
			// Its clear animation counts the served order's coins onto the shown money (the clip's event).
			AnimationClip clear = new AnimationClip { length = 1f };
			clear.AddEvent(new AnimationEvent { time = 1f, functionName = "AddMoneyCounter" });
			dialog.m_NormalOrderAddMoney.gameObject.AddComponent<Animation>().AddClip(clear, dialog.m_NormalOrderAddMoney.name + "_clearAnimation");
			// The visitors' usual animations are checked every frame.
			foreach (Transform visitor in new Transform[] { dialog.m_VisitorCat, dialog.m_VisitorFunassyi, dialog.m_VisitorGachapin, dialog.m_VisitorMukku, dialog.m_VisitorCynolorEvent, dialog.m_ClerkCat })
			{
				visitor.gameObject.AddComponent<Animation>();
			}
			foreach (TextMeshHelper text in template.GetComponentsInChildren<TextMeshHelper>(true))
			{
				// The placeholder's texts (the memo's) already sit on theirs.
				text.m_TextMesh = text.GetComponent<TextMesh>() != null ? text.GetComponent<TextMesh>() : text.gameObject.AddComponent<TextMesh>();
			}
			// The faces it picks by name from its sprites' atlas: a blank atlas (no art).
			exAtlas atlas = ScriptableObject.CreateInstance<exAtlas>();
			foreach (exSprite sprite in template.GetComponentsInChildren<exSprite>(true))
			{
				if (sprite.atlas == null)
				{
					sprite.SetSprite(atlas, -1, false);
				}
			}
			EngineHost.RegisterPrefab("Dialog/DialogShopOrder", template);
		}

		/// <summary>
		/// The second island's order dialog's prefab (Resources/Dialog/DialogShopOrderIsland2): the customer's words, and
		/// for each item an order can ask for (OrderListIsland2.ORDER_ITEM_MAX) an icon that takes the tap and shows the
		/// player's count, and the count handed over; the reward effect's parts; the order's experience star, which the
		/// customer manager sends off when the served customer leaves, is the one the island's stars fly as; and the
		/// present an order gives.
		/// </summary>
		private static void AddShopOrderIsland2Dialog(GameObject prefabs, CustomerManager customers, GameObject uiStar)
		{
			GameObject template = Child(prefabs, "DialogShopOrderIsland2", Vector3.zero);
			ShopOrderIsland2Dialog dialog = template.AddComponent<ShopOrderIsland2Dialog>();
			dialog.m_OrderItems = new OrderUserItem[OrderListIsland2.ORDER_ITEM_MAX];
			exAtlas atlas = ScriptableObject.CreateInstance<exAtlas>();
			for (int i = 0; i < dialog.m_OrderItems.Length; i++)
			{
				GameObject item = AddIcon(Child(template, "OrderItem" + i, new Vector3(-100f + i * 200f, -150f, -2f)));
				item.GetComponent<exSprite>().SetSprite(atlas, -1, false);
				dialog.m_OrderItems[i] = item.AddComponent<OrderUserItem>();
				dialog.m_OrderItems[i].m_CountText = AddPopupText(item, "Count");
				dialog.m_ItemCountTexts.Add(AddPopupText(item, "SetCount"));
			}
			dialog.m_SerifText = AddPopupText(template, "SerifText");
			UIController.MakePlaceholder(dialog);
			UIController.MakePlaceholder(dialog.NormalOrderAddMoney);
			dialog.NormalOrderAddMoney.m_Billing.AddComponent<Animation>();
			dialog.NormalOrderAddMoney.gameObject.AddComponent<MeshRenderer>();
			dialog.NormalOrderAddMoney.m_Spark.AddComponent<ParticleEmitter>();
			EngineHost.RegisterPrefab("Dialog/DialogShopOrderIsland2", template);
			Set(customers, "m_UIExpPrefab", uiStar);

			// An order's present as the dialog shows it given (Resources/UISpecialItem): the box and its lid, which
			// open with their animations, the item's icon and the count on its frame.
			GameObject present = Child(prefabs, "UISpecialItem", Vector3.zero);
			UISpecialItemManager box = present.AddComponent<UISpecialItemManager>();
			present.AddComponent<Animation>();
			Child(present, "PresentFuta", Vector3.zero).AddComponent<Animation>();
			GameObject presentItem = Child(present, "Item", Vector3.zero);
			presentItem.AddComponent<Animation>();
			box.m_GetItem = AddIcon(Child(presentItem, "GetItem", Vector3.zero)).GetComponent<exSprite>();
			box.m_CounterBase = Child(present, "CounterBase", Vector3.zero).AddComponent<exSpriteBorder>();
			box.m_ItemCountText = AddPopupText(box.m_CounterBase.gameObject, "ItemCount");
			UIController.MakePlaceholder(box);
			EngineHost.RegisterPrefab("UISpecialItem", present);
		}

		/// <summary>The moving pictures the tutorials' dialogs load by name (TutorialBase2.OpenDialog).</summary>
		private static readonly string[] TUTORIAL_ANIMES = { "TutorialAnime_AddDecoParts", "TutorialAnime_Banana", "TutorialAnime_EquipRod", "TutorialAnime_Feedstuff", "TutorialAnime_HowToButterfly", "TutorialAnime_HowToGoddess", "TutorialAnime_MoveIslandDrarivan", "TutorialAnime_Order", "TutorialAnime_Seed", "TutorialAnime_Seed2" };

		/// <summary>
		/// The tutorials' moving pictures (Resources/TutorialAnime_*): each carries the class of its name, or the
		/// plain TutorialAnimeBase where none is written, with the parts its fields name.
		/// </summary>
		private static void AddTutorialAnimes(GameObject prefabs)
		{
			foreach (string name in TUTORIAL_ANIMES)
			{
				GameObject template = Child(prefabs, name, Vector3.zero);
				Type type = typeof(TutorialAnimeBase).Assembly.GetType(name) ?? typeof(TutorialAnimeBase);
				UIController.MakePlaceholder(template.AddComponent(type));
				EngineHost.RegisterPrefab(name, template);
			}
		}

		/// <summary>
		/// The level-up dialog's prefab (Resources/Dialog/DialogLevelUp): the animal box and the six unlock slots (in
		/// its ItemIconBox, the first in the frame the dialog moves) with the parts it sets by name, the frames it
		/// sizes, and its close button with the clip it plays; its other fields are filled as UIController fills
		/// a placeholder.
		/// </summary>
		private static void AddLevelUpDialog(GameObject prefabs)
		{
			GameObject template = Child(prefabs, "DialogLevelUp", Vector3.zero);
			LvUpDialog dialog = template.AddComponent<LvUpDialog>();
			dialog.m_AnimalBox = AddLevelUpSlot(template, "AnimalBox", "MainItem", "SubItem_0", "SubItem_1").transform;
			GameObject row = Child(template, "ItemIconBox", Vector3.zero);
			dialog.m_UnlockItemList = new Transform[6];
			for (int i = 0; i < dialog.m_UnlockItemList.Length; i++)
			{
				// The dialog sizes each slot's frame: the first slot's is its parent, the others' their own.
				GameObject frame = i == 0 ? Child(row, "UnlockItemFrame", Vector3.zero) : row;
				dialog.m_UnlockItemList[i] = AddLevelUpSlot(frame, "UnlockItem" + i, "Item").transform;
				(i == 0 ? frame : dialog.m_UnlockItemList[i].gameObject).AddComponent<exSpriteBorder>();
			}
			template.AddComponent<exSpriteBorder>();
			dialog.m_CloseButton = AddLevelUpCloseButton(template);
			UIController.MakePlaceholder(dialog);
			EngineHost.RegisterPrefab("Dialog/DialogLevelUp", template);
		}

		/// <summary>
		/// The exchange dialog's prefab (Resources/Dialog/DialogExchange): its scroll with the shelf prefab (a badge
		/// shelf of icons with prices) and its detail view with the exchange button; its other fields are filled as
		/// UIController fills a placeholder.
		/// </summary>
		private static void AddExchangeDialog(GameObject prefabs)
		{
			GameObject icon = Child(prefabs, "ExchangeIcon", Vector3.zero);
			// An offer's icon is tapped anywhere on its picture (the shelf's icons stand 240 apart).
			icon.AddComponent<BoxCollider>().size = new Vector3(200f, 200f, 1f);
			icon.AddComponent<CommonPrice>();
			icon.AddComponent<CommonIcon>().m_Collider = icon.GetComponent<BoxCollider>();
			GameObject shelf = Child(prefabs, "ExchangeShelf", Vector3.zero);
			Set(shelf.AddComponent<CommonBadgeShelf>(), "m_IconPrefab", icon);
			GameObject template = Child(prefabs, "DialogExchange", Vector3.zero);
			ExchangeDialog dialog = template.AddComponent<ExchangeDialog>();
			ExchangeScroll scroll = Child(template, "Scroll", Vector3.zero).AddComponent<ExchangeScroll>();
			Set(scroll, "m_shelfPrefab", shelf);
			ExchangeView view = Child(template, "Detail", Vector3.zero).AddComponent<ExchangeView>();
			ButtonManager exchange = Child(view.gameObject, "ExchangeButton", new Vector3(300f, -250f, -5f)).AddComponent<ButtonManager>();
			exchange.gameObject.AddComponent<BoxCollider>().size = new Vector3(200f, 80f, 1f);
			exchange.ButtonNo = 1;
			exchange.CallBackClass = view.gameObject;
			Set(exchange, "m_ReleasedMethod", "OnPressed");
			Set(dialog, "m_scroll", scroll);
			Set(dialog, "m_detail", view);
			Set(dialog, "m_detailView", view.transform);
			for (int depth = 0; depth < 3; depth++)
			{
				foreach (GameObject root in new GameObject[] { icon, shelf, template })
				{
					foreach (MonoBehaviour part in root.GetComponentsInChildren<MonoBehaviour>(true))
					{
						UIController.MakePlaceholder(part);
					}
				}
			}
			EngineHost.RegisterPrefab("Dialog/DialogExchange", template);
		}

		/// <summary>
		/// The settings dialog's prefab (Resources/Dialog/DialogConfig): each switch says which setting it is (the
		/// dialog reads and saves a switch by its type); its other fields are filled as UIController fills a
		/// placeholder.
		/// </summary>
		private static void AddConfigDialog(GameObject prefabs)
		{
			GameObject template = Child(prefabs, "DialogConfig", Vector3.zero);
			ConfigDialog dialog = template.AddComponent<ConfigDialog>();
			UIController.MakePlaceholder(dialog);
			dialog.m_SEButton.m_ButtonType = OnOffButton.ButtonType.SE;
			dialog.m_SEButtonUS.m_ButtonType = OnOffButton.ButtonType.SE;
			dialog.m_BGMButton.m_ButtonType = OnOffButton.ButtonType.BGM;
			dialog.m_BGMButtonUS.m_ButtonType = OnOffButton.ButtonType.BGM;
			dialog.m_PushButton.m_ButtonType = OnOffButton.ButtonType.PUSH;
			dialog.m_PushButtonUS.m_ButtonType = OnOffButton.ButtonType.PUSH;
			dialog.m_StopperButton.m_ButtonType = OnOffButton.ButtonType.STOPPER;
			dialog.m_SecurityButton.m_ButtonType = OnOffButton.ButtonType.SECURITY;
			dialog.m_SNSButton.m_ButtonType = OnOffButton.ButtonType.SNS;
			dialog.m_ChatBtn.m_ButtonType = OnOffButton.ButtonType.JALRIZO_CHAT;
			EngineHost.RegisterPrefab("Dialog/DialogConfig", template);
		}

		/// <summary>
		/// The premium store's prefab (Resources/Dialog/DialogAddRuby): the buy button the dialog copies for each pack
		/// (hidden, at the first pack's place); its other fields are filled as UIController fills a placeholder.
		/// </summary>
		private static void AddAddRubyDialog(GameObject prefabs)
		{
			GameObject template = Child(prefabs, "DialogAddRuby", Vector3.zero);
			AddRubyDialog dialog = template.AddComponent<AddRubyDialog>();
			ButtonManager buy = Child(template, "PackButton", new Vector3(-300f, 60f, -5f)).AddComponent<ButtonManager>();
			buy.gameObject.AddComponent<BoxCollider>().size = new Vector3(200f, 80f, 1f);
			buy.CallBackClass = template;
			buy.gameObject.SetActive(false);
			dialog.m_PackButtonPrefab = buy;
			UIController.MakePlaceholder(dialog);
			EngineHost.RegisterPrefab("Dialog/DialogAddRuby", template);
		}

		/// <summary>
		/// The island's chat (UI/JalrizoChatDialog), as its code reads it: the simple mode's bar (the last message, the
		/// send, voice and full-mode buttons) and the full mode's board (the messages' scrolled list with its time line
		/// and paging prompts, the message keyboard, the send, voice, option and simple-mode buttons), the day's
		/// present prompt and button, and the message box with its blocking board and OK button; its buttons answer to
		/// the chat (JalrizoChatDialog.ButtonReleased, by name). The message slots' prefabs (text, one each for the
		/// player's own and the others', and voice) wait with the prefabs; their parts are filled as a placeholder's.
		/// </summary>
		private static JalrizoChatDialog AddChatDialog(GameObject ui, GameObject prefabs)
		{
			GameObject root = Child(ui, "JalrizoChatDialog", Vector3.zero);
			JalrizoChatDialog chat = root.AddComponent<JalrizoChatDialog>();
			chat.m_SlotPrefab_MyTexts = new List<GameObject> { Child(prefabs, "ChatMyText", Vector3.zero) };
			chat.m_SlotPrefab_OtherTexts = new List<GameObject> { Child(prefabs, "ChatOtherText", Vector3.zero) };
			chat.m_SlotPrefab_MyVoice = Child(prefabs, "ChatMyVoice", Vector3.zero);
			chat.m_SlotPrefab_OtherVoice = Child(prefabs, "ChatOtherVoice", Vector3.zero);

			chat.m_SimpleModeGroup = Child(root, "SimpleModeGroup", Vector3.zero);
			chat.m_SimpleModeMsgSlot = Child(chat.m_SimpleModeGroup, "SimpleModeMsgSlot", new Vector3(-330f, -250f, 0f)).AddComponent<JalrizoChatMessageSlot>();
			chat.m_SimpleModeMsgSlot.m_IsSimpleModeSlot = true;
			chat.m_SimpleChatMsgKeyboard = AddChatKeyboard(chat.m_SimpleModeGroup, "SimpleChatMsgKeyboard", new Vector3(-290f, -320f, -1f));
			AddChatButton(chat.m_SimpleModeGroup, "SimToggleRecordVoiceBtn", new Vector3(10f, -260f, -1f), root);
			AddChatButton(chat.m_SimpleModeGroup, "SimSendTextButton", new Vector3(120f, -260f, -1f), root);
			AddChatButton(chat.m_SimpleModeGroup, "FullModeButton", new Vector3(230f, -260f, -1f), root);

			chat.m_FullModeGroup = Child(root, "FullModeGroup", Vector3.zero);
			// The list scrolls from its top (the scroll view keeps it between 0 and its limit).
			chat.m_ScrollObj = Child(Child(chat.m_FullModeGroup, "MessageList", new Vector3(-250f, 260f, 0f)), "ScrollObj", Vector3.zero);
			chat.m_JalrizoScrollView = Child(chat.m_FullModeGroup, "ScrollView", Vector3.zero).AddComponent<JalrizoScrollView>();
			chat.m_JalrizoScrollView.m_ScrollObj = chat.m_ScrollObj;
			chat.m_TimeSlot = Child(chat.m_ScrollObj, "TimeSlot", Vector3.zero).AddComponent<JalrizoChatMessageSlot>();
			chat.m_PromptSlot_ScrollUp = Child(chat.m_ScrollObj, "PromptSlot_ScrollUp", Vector3.zero).AddComponent<JalrizoSlot>();
			chat.m_PromptSlot_ScrollDown = Child(chat.m_ScrollObj, "PromptSlot_ScrollDown", Vector3.zero).AddComponent<JalrizoSlot>();
			// The message keyboard is a button too: a tap on it opens it.
			chat.m_ChatMessageKeyboard = AddChatKeyboard(chat.m_FullModeGroup, "MessageKeyboard", new Vector3(-290f, -260f, -1f));
			chat.m_ChatMessageKeyboard.gameObject.AddComponent<BoxCollider>().size = new Vector3(260f, 60f, 1f);
			chat.m_ChatMessageKeyboard.gameObject.AddComponent<ButtonManager>().CallBackClass = root;
			AddChatButton(chat.m_FullModeGroup, "SendTextButton", new Vector3(-100f, -260f, -1f), root);
			AddChatButton(chat.m_FullModeGroup, "RecordVoiceButton", new Vector3(10f, -260f, -1f), root);
			AddChatButton(chat.m_FullModeGroup, "SendVoiceButton", new Vector3(120f, -260f, -1f), root);
			AddChatButton(chat.m_FullModeGroup, "SimpleModeButton", new Vector3(230f, -260f, -1f), root);
			AddChatButton(chat.m_FullModeGroup, "ToggleRecordVoiceBtn", new Vector3(170f, 280f, -1f), root);
			AddChatButton(chat.m_FullModeGroup, "OptionButton", new Vector3(280f, 280f, -1f), root);

			chat.m_PresentPromptLabel = Child(root, "PresentPromptLabel", new Vector3(-50f, 290f, 0f)).AddComponent<TextMesh>();
			chat.m_PresentBtn = AddChatButton(root, "PresentButton", new Vector3(60f, 280f, -1f), root);

			chat.m_MessageBox = Child(root, "MessageBox", new Vector3(0f, 0f, -20f));
			chat.m_MessageBoxTitleLabel = Child(chat.m_MessageBox, "MessageBoxTitleLabel", new Vector3(0f, 60f, -1f)).AddComponent<TextMesh>();
			chat.m_MessageBoxContentLabel = Child(chat.m_MessageBox, "MessageBoxContentLabel", new Vector3(0f, 0f, -1f)).AddComponent<TextMesh>();
			chat.m_MessageBoxBlockBoard = Child(chat.m_MessageBox, "MessageBoxBlockBoard", Vector3.zero).AddComponent<BoxCollider>();
			chat.m_MessageBoxBlockBoard.size = new Vector3(1136f, 640f, 1f);
			chat.m_MessageBoxOkBtn = AddChatButton(chat.m_MessageBox, "MsgBoxOkButton", new Vector3(0f, -80f, -2f), root);
			return chat;
		}

		private static ButtonManager AddChatButton(GameObject parent, string name, Vector3 localPosition, GameObject chat)
		{
			GameObject button = Child(parent, name, localPosition);
			button.AddComponent<BoxCollider>().size = new Vector3(100f, 60f, 1f);
			ButtonManager manager = button.AddComponent<ButtonManager>();
			manager.CallBackClass = chat;
			return manager;
		}

		/// <summary>A touch keyboard's field, which shows its text.</summary>
		private static Keyboard AddChatKeyboard(GameObject parent, string name, Vector3 localPosition)
		{
			Keyboard keyboard = Child(parent, name, localPosition).AddComponent<Keyboard>();
			Child(keyboard.gameObject, "Text", Vector3.zero).AddComponent<TextMesh>();
			return keyboard;
		}

		/// <summary>
		/// The player's traveler menu's prefab (Resources/Dialog/DialogMyTraveler): its pages, only the first shown
		/// (the dialog opens the others one at a time), and on the clothes page a button for each of the clothes
		/// (the CLHEAD... and CLBODY... items, all of which the menu hands out), its ButtonNo the item's place among
		/// them; its other fields are filled as UIController fills a placeholder.
		/// </summary>
		private static void AddMyTravelerDialog(GameObject prefabs)
		{
			GameObject template = Child(prefabs, "DialogMyTraveler", Vector3.zero);
			MyTravelerDialog dialog = template.AddComponent<MyTravelerDialog>();
			UIController.MakePlaceholder(dialog);
			foreach (TravelerDialogBase page in template.GetComponentsInChildren<TravelerDialogBase>(true))
			{
				page.gameObject.SetActive(page is TravelerDialogMenu);
			}
			GameObject clothes = template.GetComponentInChildren<TravelerDialogCustomAcc>(true).gameObject;
			int no = 0;
			foreach (ItemList item in Enum.GetValues(typeof(ItemList)))
			{
				if (item.ToString().StartsWith("CLHEAD") || item.ToString().StartsWith("CLBODY"))
				{
					GameObject button = AddDialogButton(clothes, item.ToString(), new Vector3(no * 120f - 300f, -150f, -5f));
					button.GetComponent<ButtonManager>().ButtonNo = no++;
				}
			}
			AddTripTimeButtons(template);
			EngineHost.RegisterPrefab("Dialog/DialogMyTraveler", template);
		}

		/// <summary>
		/// The accessory shop's prefab (Resources/Dialog/DialogAccessorySpeech): the cat that models the accessory on
		/// sale (a cat: its picture, its accessories and their pictures, on one object); its other fields are filled as
		/// UIController fills a placeholder.
		/// </summary>
		private static void AddAccessorySpeechDialog(GameObject prefabs)
		{
			GameObject template = Child(prefabs, "DialogAccessorySpeech", Vector3.zero);
			AccessorySpeechDialog dialog = template.AddComponent<AccessorySpeechDialog>();
			GameObject model = Child(template, "Mannequin", Vector3.zero);
			model.AddComponent<exSprite>();
			model.AddComponent<exSpriteAnimation>();
			Set(dialog, "m_AccessoryMannequin", model.AddComponent<AccessoryMannequin>());
			Set(dialog, "m_CharacterAccessory", model.AddComponent<CharacterAccessoryManager>());
			Set(dialog, "m_CharacterAnime", model.AddComponent<CharacterAnimeManager>());
			// The cat only models the accessory: it does not walk about.
			model.AddComponent<Character>().enabled = false;
			UIController.MakePlaceholder(dialog);
			EngineHost.RegisterPrefab("Dialog/DialogAccessorySpeech", template);
		}

		/// <summary>
		/// The accessory shop's advertising balloon: the clip it rewinds each time it is shown or hidden, and its
		/// sparkle; its pictures are blank.
		/// </summary>
		private static void AddAmuseAdBalloon(GameObject template, AmuseBuildingManager shop)
		{
			GameObject balloon = Child(template, "AdBalloon", new Vector3(0f, 3f, -1f));
			AmuseAdBalloonManager manager = balloon.AddComponent<AmuseAdBalloonManager>();
			Animation animation = balloon.AddComponent<Animation>();
			animation.AddClip(new AnimationClip { length = 1f }, "AdBalloon");
			Set(manager, "m_Animation", animation);
			Set(manager, "m_ParticleEmitter", balloon.AddComponent<ParticleEmitter>());
			Set(manager, "m_Manager", shop);
			Set(shop, "m_AdBalloon", manager);
		}

		/// <summary>
		/// The order line's prefab (Resources/Dialog/DialogOrderLine): a visitor's card (either island's) is a paper (the
		/// sprite border it colours for a fish order or a plain one) that takes the tap; its other fields are filled as UIController
		/// fills a placeholder.
		/// </summary>
		private static void AddOrderLineDialog(GameObject prefabs)
		{
			GameObject template = Child(prefabs, "DialogOrderLine", Vector3.zero);
			OrderLineDialog dialog = template.AddComponent<OrderLineDialog>();
			GameObject card = Child(prefabs, "OrderLineCat1", Vector3.zero);
			card.AddComponent<exSpriteBorder>();
			AddOrderLineCardParts(card.AddComponent<OrderLineDialogIsland1Cat>());
			UIController.MakePlaceholder(card.GetComponent<OrderLineDialogIsland1Cat>());
			Set(dialog, "m_OrderLineDialogCat1Prefab", card.GetComponent<OrderLineDialogIsland1Cat>());
			GameObject card2 = Child(prefabs, "OrderLineCat2", Vector3.zero);
			card2.AddComponent<exSpriteBorder>();
			AddOrderLineCardParts(card2.AddComponent<OrderLineDialogIsland2Cat>());
			UIController.MakePlaceholder(card2.GetComponent<OrderLineDialogIsland2Cat>());
			Set(dialog, "m_OrderLineDialogCat2Prefab", card2.GetComponent<OrderLineDialogIsland2Cat>());
			// A card takes the tap on its paper and calls itself back (its ButtonReleased).
			foreach (GameObject paper in new GameObject[] { card, card2 })
			{
				paper.AddComponent<BoxCollider>().size = new Vector3(360f, 400f, 1f);
				paper.AddComponent<ButtonManager>().CallBackClass = paper;
			}
			AddOrderLineScroll(template, dialog);
			UIController.MakePlaceholder(dialog);
			EngineHost.RegisterPrefab("Dialog/DialogOrderLine", template);
		}

		/// <summary>
		/// The mission board's prefabs (Resources/Dialog/DialogMission, DialogMissionAccept): a mission's row (MissionObject),
		/// which takes the tap (its OnTapped) on its paper, with its timer and points each in a frame it hides; the list
		/// of rows is the dialog's scrolling object; the reward popup's parts it finds by name and the reward icon it makes.
		/// </summary>
		private static void AddMissionDialogs(GameObject prefabs)
		{
			GameObject template = Child(prefabs, "DialogMission", Vector3.zero);
			MissionDialog dialog = template.AddComponent<MissionDialog>();
			GameObject row = Child(prefabs, "MissionObject", Vector3.zero);
			MissionObject mission = row.AddComponent<MissionObject>();
			row.AddComponent<BoxCollider>().size = new Vector3(600f, 180f, 1f);
			ButtonManager button = row.AddComponent<ButtonManager>();
			button.CallBackClass = row;
			Set(button, "m_ReleasedMethod", "OnTapped");
			Set(mission, "timerText", AddPopupText(Child(row, "Timer", Vector3.zero), "timerText"));
			Set(mission, "pointText", AddPopupText(Child(row, "Point", Vector3.zero), "pointText"));
			UIController.MakePlaceholder(mission);
			foreach (string part in new string[] { "targetIcon", "missionBorder" })
			{
				((Component)typeof(MissionObject).GetField(part, FIELDS).GetValue(mission)).gameObject.AddComponent<MeshRenderer>();
			}
			Set(dialog, "m_ObjectPrefab", row);
			// The list is what scrolls (its height).
			GameObject scroller = Child(template, "Scroller", Vector3.zero);
			Set(dialog, "m_scroller", scroller.transform);
			dialog.m_ScrollObj = scroller;
			dialog.m_ScrollState = DialogBase.ScrollState.HEIGHT;
			UIController.MakePlaceholder(dialog);
			EngineHost.RegisterPrefab("Dialog/DialogMission", template);

			GameObject accept = Child(prefabs, "DialogMissionAccept", Vector3.zero);
			MissionAcceptDialog acceptDialog = accept.AddComponent<MissionAcceptDialog>();
			AddPopupText(accept, "MessageText");
			Child(accept, "AchieveAccept", Vector3.zero);
			Child(accept, "AchieveNetworkError", Vector3.zero);
			GameObject icon = Child(prefabs, "RewardIcon", Vector3.zero);
			icon.AddComponent<MeshRenderer>();
			GameObject item = Child(icon, "item", Vector3.zero);
			item.AddComponent<exSprite>();
			item.AddComponent<MeshRenderer>();
			Set(acceptDialog, "m_rewardIconPrefab", icon);
			UIController.MakePlaceholder(acceptDialog);
			EngineHost.RegisterPrefab("Dialog/DialogMissionAccept", accept);
		}

		private static GameObject AddLevelUpSlot(GameObject parent, string name, params string[] icons)
		{
			GameObject slot = Child(parent, name, Vector3.zero);
			foreach (string icon in icons)
			{
				AddIcon(Child(slot, icon, Vector3.zero));
			}
			foreach (string text in new string[] { "Name", "Name_r" })
			{
				AddText(slot, text, Vector3.zero).m_TextMesh = slot.transform.Find(text).gameObject.AddComponent<TextMesh>();
			}
			Child(slot, "New", Vector3.zero);
			Child(slot, "BackLight", Vector3.zero);
			return slot;
		}

		private static GameObject AddIcon(GameObject icon)
		{
			icon.AddComponent<exSprite>();
			icon.AddComponent<MeshRenderer>();
			icon.AddComponent<ItemIconSprite>();
			return icon;
		}

		/// <summary>
		/// A level-up dialog's close button: its collider, switched off on opening, comes back on at the end of its clip
		/// (the clip's event calls the collider switch's ColliderOn).
		/// </summary>
		private static Transform AddLevelUpCloseButton(GameObject template)
		{
			GameObject close = Child(template, "CloseButton", Vector3.zero);
			KagoColliderManager colliderSwitch = close.AddComponent<KagoColliderManager>();
			colliderSwitch.m_KagoCollider = close.AddComponent<BoxCollider>();
			colliderSwitch.m_KagoCollider.size = new Vector3(140f, 44f, 1f);
			AnimationClip clip = new AnimationClip { length = 1f };
			clip.AddEvent(new AnimationEvent { time = 1f, functionName = "ColliderOn" });
			close.AddComponent<Animation>().AddClip(clip, "CloseButtonAnimation");
			return close.transform;
		}

		/// <summary>
		/// The fishing level-up dialog's prefab (Resources/Dialog/DialogLvUpFishing): the animal box and the six unlock
		/// slots with the parts it sets by name (a present's icon and count besides the level-up dialog's); its other
		/// fields are filled as UIController fills a placeholder.
		/// </summary>
		private static void AddLvUpFishingDialog(GameObject prefabs)
		{
			GameObject template = Child(prefabs, "DialogLvUpFishing", Vector3.zero);
			LvUpFishingDialog dialog = template.AddComponent<LvUpFishingDialog>();
			dialog.m_AnimalBox = AddLevelUpSlot(template, "AnimalBox", "MainItem", "SubItem_0", "SubItem_1").transform;
			// The six slots in one row, sized with the first slot by the row's back, the others by their own.
			GameObject row = Child(template, "UnlockItems", Vector3.zero);
			row.AddComponent<exSpriteBorder>();
			dialog.m_UnlockItemList = new Transform[6];
			for (int i = 0; i < dialog.m_UnlockItemList.Length; i++)
			{
				GameObject slot = AddLevelUpSlot(row, "UnlockItem" + i, "Item");
				slot.AddComponent<exSpriteBorder>();
				AddIcon(Child(Child(slot, "Present", Vector3.zero), "Item", Vector3.zero));
				AddText(slot, "ItemCount", Vector3.zero);
				dialog.m_UnlockItemList[i] = slot.transform;
			}
			// The back the dialog widens, and the rank text and close button it animates.
			template.AddComponent<exSpriteBorder>();
			dialog.m_LankText = Child(template, "LankText", Vector3.zero).transform;
			dialog.m_LankText.gameObject.AddComponent<Animation>();
			dialog.m_CloseButton = AddLevelUpCloseButton(template);
			UIController.MakePlaceholder(dialog);
			EngineHost.RegisterPrefab("Dialog/DialogLvUpFishing", template);
		}

		/// <summary>
		/// The shop's prefab (Resources/Dialog/DialogSHOP): its scroll object holds the shelf controller, whose shelf
		/// prefab holds the category button and the item prefab. An item's icon is its button (calling back the item);
		/// the category button calls back its shelf; a drag on the back scrolls the shelves. Their other parts are
		/// filled as UIController fills a placeholder, with the texts shown.
		/// </summary>
		private static void AddShopDialog(GameObject prefabs)
		{
			GameObject template = Child(prefabs, "DialogSHOP", Vector3.zero);
			ShopDialog dialog = template.AddComponent<ShopDialog>();
			GameObject back = Child(template, "Back", new Vector3(0f, 0f, 10f));
			back.tag = "Scroller";
			back.AddComponent<BoxCollider>().size = new Vector3(1136f, 640f, 1f);
			dialog.m_ScrollObj = Child(template, "ScrollObj", Vector3.zero);
			dialog.m_ScrollState = DialogBase.ScrollState.HEIGHT;
			ShopShelfController controller = Child(dialog.m_ScrollObj, "ShelfController", new Vector3(0f, 160f, 0f)).AddComponent<ShopShelfController>();

			GameObject item = Child(prefabs, "ShopItem", Vector3.zero);
			ShopItem shopItem = item.AddComponent<ShopItem>();
			GameObject unlocked = Child(item, "unlockedObject", Vector3.zero);
			Set(shopItem, "m_unlockedObject", unlocked);
			// Named as the tutorials know an item's tap (TutorialBase2.OnShopButtonReleased).
			GameObject icon = AddSprite(Child(unlocked, "ShopItemIcon", Vector3.zero));
			icon.AddComponent<BoxCollider>().size = new Vector3(160f, 160f, 1f);
			icon.AddComponent<ButtonManager>().CallBackClass = item;
			Set(shopItem, "m_unlockedItemIcon", icon.GetComponent<exSprite>());
			// The pictures laid over an item's icon (ShopIconHelper: two at most).
			Set(shopItem, "m_ItemIconOptions", new exSprite[] { AddSprite(Child(unlocked, "ItemIconOption0", Vector3.zero)).GetComponent<exSprite>(),
				AddSprite(Child(unlocked, "ItemIconOption1", Vector3.zero)).GetComponent<exSprite>() });
			GameObject locked = Child(item, "lockedObject", Vector3.zero);
			Set(shopItem, "m_lockedObject", locked);
			Set(shopItem, "m_lockedItemIcon", AddSprite(Child(locked, "lockedItemIcon", Vector3.zero)).GetComponent<exSprite>());
			foreach (string level in new string[] { "m_NextUnlockLevelIcon", "m_NextUnlockFishingLevelIcon" })
			{
				GameObject levelIcon = AddSprite(Child(locked, level.Substring(2), Vector3.zero));
				AddText(levelIcon, "NextUnlockLevelText", Vector3.zero);
				Set(shopItem, level, levelIcon.GetComponent<exSprite>());
			}
			Set(shopItem, "m_InformationText", AddText(unlocked, "InformationText", new Vector3(0f, -70f, -2f)));
			// The shop's and the cruise ship's extension show an icon of their own, which is their button.
			GameObject shopIcon = AddExtendIcon(prefabs, "ExtendShopIcon");
			ExtendShopIconManager shopIconManager = shopIcon.AddComponent<ExtendShopIconManager>();
			shopIconManager.m_ExtendShopIcon = shopIcon.GetComponent<exSprite>();
			for (int i = 0; i < shopIconManager.m_OptionItem.Length; i++)
			{
				shopIconManager.m_OptionItem[i] = Child(shopIcon, "Option" + i, Vector3.zero);
			}
			UIController.MakePlaceholder(shopIconManager);
			Set(shopItem, "m_ExtendShopIconPrefab", shopIconManager);
			GameObject shipIcon = AddExtendIcon(prefabs, "ExtendCruiseShipIcon");
			ExtendCruiseShipIconManager shipIconManager = shipIcon.AddComponent<ExtendCruiseShipIconManager>();
			shipIconManager.m_ExtendCruiseShipIcon = shipIcon.GetComponent<exSprite>();
			Set(shopItem, "m_ExtendCruiseShipIconPrefab", shipIconManager);
			Set(shopItem, "m_OptionIcon", new ShopItem.OptionIcon { premium = Child(item, "PremiumOptionIcon", Vector3.zero),
				facilityMain = Child(item, "FacilityMainOptionIcon", Vector3.zero), facilitySub = Child(item, "FacilitySubOptionIcon", Vector3.zero),
				cdp = Child(item, "CDPIcon", Vector3.zero) });
			UIController.MakePlaceholder(shopItem);

			GameObject shelf = Child(prefabs, "ShopShelf", Vector3.zero);
			ShopShelf shopShelf = shelf.AddComponent<ShopShelf>();
			Set(shopShelf, "m_shopItemPrefab", item);
			GameObject category = Child(shelf, "CategoryButton", new Vector3(-500f, 0f, -1f));
			category.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
			ButtonManager categoryButton = category.AddComponent<ButtonManager>();
			categoryButton.CallBackClass = shelf;
			Set(categoryButton, "m_ReleasedMethod", "CategoryButtonReleased");
			ShopShelfCategoryButton categoryIcons = category.AddComponent<ShopShelfCategoryButton>();
			Set(categoryIcons, "m_CategoryIcon", AddSprite(Child(category, "CategoryIcon", Vector3.zero)).GetComponent<exSprite>());
			UIController.MakePlaceholder(categoryIcons);
			Set(shopShelf, "m_categoryButton", categoryIcons);
			UIController.MakePlaceholder(shopShelf);
			Set(controller, "m_ShelfPrefab", shopShelf);
			UIController.MakePlaceholder(dialog);
			foreach (TextMeshHelper text in prefabs.GetComponentsInChildren<TextMeshHelper>(true))
			{
				if (text.m_TextMesh == null && (text.transform.IsChildOf(item.transform) || text.transform.IsChildOf(shelf.transform)))
				{
					text.m_TextMesh = text.gameObject.AddComponent<TextMesh>();
				}
			}
			EngineHost.RegisterPrefab("Dialog/DialogSHOP", template);
		}

		/// <summary>A picture of the shop (a sprite with its renderer).</summary>
		private static GameObject AddSprite(GameObject sprite)
		{
			sprite.AddComponent<exSprite>();
			sprite.AddComponent<MeshRenderer>();
			return sprite;
		}

		private static GameObject AddExtendIcon(GameObject prefabs, string name)
		{
			GameObject icon = AddSprite(Child(prefabs, name, Vector3.zero));
			icon.GetComponent<exSprite>().SetSprite(ScriptableObject.CreateInstance<exAtlas>(), -1, false);
			icon.AddComponent<BoxCollider>().size = new Vector3(160f, 160f, 1f);
			icon.AddComponent<ButtonManager>();
			return icon;
		}

		/// <summary>
		/// The buttons beside a moved object (UIController's ObjectMoveAssistButtons): decide, cancel, in box, custom
		/// and turn, each a button of the screen that calls back ObjectMoveAssistButtons.
		/// </summary>
		private static GameObject AddObjectMoveAssistButtons(GameObject ui)
		{
			GameObject root = Child(ui, "ObjectMoveAssistButtons", new Vector3(0f, 0f, -5f));
			ObjectMoveAssistButtons assist = root.AddComponent<ObjectMoveAssistButtons>();
			string[] fields = { "m_DecideButton", "m_CancelButton", "m_InBoxButton", "m_CustomButton", "m_TurnButton" };
			string[] names = { "DecideButton", "CancelButton", "InBoxButton", "CustomDecoButton", "TurnButton" };
			for (int i = 0; i < fields.Length; i++)
			{
				GameObject button = Child(root, names[i], Vector3.zero);
				button.AddComponent<BoxCollider>().size = new Vector3(80f, 80f, 1f);
				button.AddComponent<ButtonManager>().CallBackClass = root;
				Set(assist, fields[i], button);
			}
			return root;
		}

		private static GameObject Child(GameObject parent, string name, Vector3 localPosition)
		{
			GameObject child = new GameObject(name);
			if (parent != null)
			{
				child.transform.parent = parent.transform;
			}
			child.transform.localPosition = localPosition;
			return child;
		}

		private static GameObject AddButton(GameObject dialog, string name, Vector3 localPosition)
		{
			GameObject button = Child(dialog, name, localPosition);
			button.AddComponent<BoxCollider>().size = new Vector3(3f, 0.8f, 1f);
			button.AddComponent<ButtonManager>().CallBackClass = dialog;
			return button;
		}

		/// <summary>A button of the island screen (its size in the UI's pixels), which calls back the UI.</summary>
		private static GameObject AddUIButton(UIController controller, string name, Vector3 localPosition)
		{
			GameObject button = Child(controller.m_DefaultUI, name, localPosition);
			button.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
			button.AddComponent<ButtonManager>().CallBackClass = controller.gameObject;
			return button;
		}

		private static TextMeshHelper AddText(GameObject parent, string name, Vector3 localPosition)
		{
			return Child(parent, name, localPosition).AddComponent<TextMeshHelper>();
		}

		private static void AddPath(GameObject parent, string name, params Vector3[] nodes)
		{
			iTweenPath path = Child(parent, name, Vector3.zero).AddComponent<iTweenPath>();
			path.pathName = name;
			foreach (Vector3 node in nodes)
			{
				path.nodes.Add(parent.transform.position + node);
			}
		}

		private static T GetComponent<T>(Dictionary<Type, Component> scene) where T : Component
		{
			return (T)scene[typeof(T)];
		}

		/// <summary>
		/// Fills the serialized fields the scene leaves empty on the components: a manager or camera with the
		/// scene's one (the UI's camera for a UICamera field), a table with the game's shipped table (Resources/&lt;Type&gt;.param), a prefab with a blank
		/// template, the rest with blank objects (UIController.MakePlaceholder), whose own fields are filled the same
		/// way.
		/// </summary>
		private static void Link(List<Component> components, Dictionary<Type, Component> scene, Camera uiCamera)
		{
			HashSet<Component> done = new HashSet<Component>();
			Dictionary<Type, Component> templates = new Dictionary<Type, Component>();
			Queue<Component> todo = new Queue<Component>(components);
			while (todo.Count > 0)
			{
				Component component = todo.Dequeue();
				if (!done.Add(component) || Depth(component.transform) > MAX_PLACEHOLDER_DEPTH)
				{
					continue;
				}
				for (Type type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
				{
					foreach (FieldInfo field in type.GetFields(FIELDS | BindingFlags.DeclaredOnly))
					{
						if (field.IsInitOnly || field.IsNotSerialized || (!field.IsPublic && !Attribute.IsDefined(field, typeof(SerializeField)))
							|| field.GetValue(component) as UnityEngine.Object != null)
						{
							continue;
						}
						Type fieldType = field.FieldType;
						Component instance;
						if (fieldType == typeof(Camera) && field.Name.Contains("UICamera"))
						{
							field.SetValue(component, uiCamera);
						}
						else if (scene.TryGetValue(fieldType, out instance))
						{
							field.SetValue(component, instance);
						}
						else if (typeof(ScriptableObject).IsAssignableFrom(fieldType)
							&& File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", fieldType.Name + ".param.json")))
						{
							field.SetValue(component, Resources.Load(fieldType.Name + ".param", fieldType));
						}
						else if (field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0
							&& (fieldType == typeof(GameObject) || (typeof(Component).IsAssignableFrom(fieldType) && !fieldType.IsAbstract)))
						{
							// One template a type (a prefab's parts may refer to further prefabs).
							if (fieldType == typeof(GameObject))
							{
								field.SetValue(component, Child(s_Prefabs.gameObject, field.Name, Vector3.zero));
								continue;
							}
							if (!templates.TryGetValue(fieldType, out instance))
							{
								instance = Child(s_Prefabs.gameObject, field.Name, Vector3.zero).AddComponent(fieldType);
								templates[fieldType] = instance;
								if (instance is MonoBehaviour)
								{
									todo.Enqueue(instance);
								}
							}
							field.SetValue(component, instance);
						}
					}
				}
				UIController.MakePlaceholder(component);
				foreach (Component part in component.GetComponentsInChildren<MonoBehaviour>(true))
				{
					todo.Enqueue(part);
				}
			}
		}

		private static int Depth(Transform t)
		{
			int depth = 0;
			for (; t.parent != null; t = t.parent)
			{
				depth++;
			}
			return depth;
		}

		private static void Set(object target, string name, object value)
		{
			target.GetType().GetField(name, FIELDS).SetValue(target, value);
		}

		/// <summary>Sets a serialized field of the target's base class.</summary>
		private static void SetBase(object target, string name, object value)
		{
			target.GetType().BaseType.GetField(name, FIELDS).SetValue(target, value);
		}
	}
}
