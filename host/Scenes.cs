// The engine's host part for the game's scenes. No scene files exist, so each scene the code loads is a builder
// that makes the scene's root objects with the game's own components and sets their serialized fields, as the
// scene file would (after it returns, the engine wakes them). Art is not here: sprites, texts and colliders are
// blank, and a prefab is a template under an inactive "Prefabs" object.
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
	public static class Scenes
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
			typeof(BallTossGameManager), typeof(GameService), typeof(YoumeIMController), typeof(NativeReceiver),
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
			Camera camera = AddCamera("TitleCamera", TITLE_ORIGIN + new Vector3(0f, 0f, -10f), 5f);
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
			JalrizoChatDialog chat = Child(ui, "JalrizoChatDialog", Vector3.zero).AddComponent<JalrizoChatDialog>();
			chat.m_SlotPrefab_MyTexts = new List<GameObject> { Child(prefabs, "ChatMyText", Vector3.zero) };
			chat.m_SlotPrefab_OtherTexts = new List<GameObject> { Child(prefabs, "ChatOtherText", Vector3.zero) };
			// The rod box's dialog, under the name the fishing tutorials find it by (no class is named after it).
			GameObject rodDialog = Child(ui, FishingRodDialog.DIALOG_NAME, Vector3.zero);
			rodDialog.SetActive(false);
			rodDialog.AddComponent<FishingRodDialog>();
			List<Component> parts = new List<Component>(ui.GetComponents<MonoBehaviour>());
			parts.Add(chat);
			parts.Add(Child(controller.m_DefaultUI, "UIUpgradeEvent", Vector3.zero).AddComponent<UpgradeEventUIManager>());
			parts.Add(Child(controller.m_DefaultUI, "UIScoreEvent", Vector3.zero).AddComponent<ScoreEventCounterManager>());
			foreach (GameObject slot in chat.m_SlotPrefab_MyTexts.Concat(chat.m_SlotPrefab_OtherTexts))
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
			// The ship comes in and sails with its own animation.
			GetComponent<ShipController>(scene).gameObject.AddComponent<Animation>();
			AccessoryManager accessories = GetComponent<AccessoryManager>(scene);
			accessories.m_SalesList.Head.Add("CLHEADTRAVELERBLUE");
			accessories.m_SalesList.BodyUp.Add("CLBODYTRAVELERBLUE");
			// The island's objects go in the boxes under the game object, beside the fishing place.
			GameController game = GetComponent<GameController>(scene);
			game.m_Game = Child(game.gameObject, "Game", Vector3.zero);
			foreach (FieldInfo field in typeof(GameController).GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (field.FieldType == typeof(GameObject) && field.Name.EndsWith("Box"))
				{
					field.SetValue(game, Child(game.m_Game, field.Name, Vector3.zero));
				}
			}
			GameObject fishing = Child(game.m_Game, "FishingPointLocater", Vector3.zero);
			FishingController fishingController = GetComponent<FishingController>(scene);
			fishingController.m_FishingPoint = Child(fishing, "FishingPoint", Vector3.zero).AddComponent<FishingPoint>();
			fishingController.m_BrokenFishingPoint = Child(fishing, "BrokenFishingPoint", Vector3.zero).AddComponent<ExtendBuildingObject>();
			parts.Add(fishingController.m_FishingPoint);
			parts.Add(fishingController.m_BrokenFishingPoint);
			// The travel base, repaired as a building of its own kind.
			GameObject travelerBase = Child(game.m_Game, "TravelerBasePoint", TravelerController.FIRST_MAP_BASE_POS);
			travelerBase.AddComponent<BoxCollider>();
			Set(travelerBase.AddComponent<ExtendBuildingObject>(), "m_BuildingType", ExtendBuildingObject.ExtendBuildingType.TRAVELER);
			parts.Add(travelerBase.AddComponent<TravelerBasePoint>());
			parts.Add(travelerBase.GetComponent<ExtendBuildingObject>());
			parts.AddRange(cat.GetComponents<MonoBehaviour>());
			foreach (Type type in ISLAND_MANAGERS)
			{
				parts.Add(scene[type]);
			}
			Link(parts, scene, uiCamera);

			// An item's prefab (Resources/<ObjectName>, blank with no art) holds what every placed item has.
			foreach (ItemListParam.InnerClass item in game.m_ItemList.Param)
			{
				GameObject prefab = Resources.Load(item.ObjectName.ToString()) as GameObject;
				if (prefab != null && prefab.GetComponent<ObjectManager>() == null)
				{
					prefab.AddComponent<exSprite>();
					prefab.AddComponent<MeshCollider>();
					prefab.AddComponent<ObjectManager>();
				}
			}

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
				slot.m_PlayerButton.gameObject.AddComponent<BoxCollider>();
			}
			foreach (JalrizoScrollView view in ui.GetComponentsInChildren<JalrizoScrollView>(true))
			{
				view.m_ScrollState = JalrizoScrollView.ScrollState.HEIGHT;
			}
			// The time line above a page is no message: it shows no voice state.
			chat.m_TimeSlot.m_IsSystemMsgSlot = true;
		}

		public static void SwitchFriendIsland()
		{
			// The services stand on a root of their own, since the loader goes once the island is up.
			AddServices(Child(null, "Services", TITLE_ORIGIN));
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
								todo.Enqueue(instance);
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
	}
}
