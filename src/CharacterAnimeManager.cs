/*
 * Declares the state of a Unity MonoBehaviour that drives character sprite animation through
 * exSprite and exSpriteAnimation. Instance fields hold this character's sprites, current
 * animation, callbacks and caches. Static fields hold lookup tables that every instance shares.
 * The class is partial, and no methods appear here.
 */
using System.Collections.Generic;
using UnityEngine;
public partial class CharacterAnimeManager : MonoBehaviour
{
    [SerializeField]
	private TargetCameraType targetCameraType;
	private exSpriteAnimation spriteAnime;
	private exSprite sprite;
	private CharaAnime nowAnime;
	private exSpriteAnimState animeState;
	private System.Action onPlayCompleted;
	private int animeRepeat = -1;
	private Character.DIRECTION beforeDirection = Character.DIRECTION.Right;
	private int beforeAnimeFrame = -1;
	private int beforeFrameCount = -1;
	private bool m_CustomerFlag;
	private const int WalkToEyeWalkPersent = 20;
	private const int GLAD_SE_BEGIN = 0;
	private const int GLAD_SE_END = 5;
	private Dictionary<string, CharaAnimeOptionParam.InnerClass> m_CacheCharaAnimeOptionParam2 = new Dictionary<string, CharaAnimeOptionParam.InnerClass>();
	/// <summary>
	/// Uses CharaAnimeComparer.Default to decide when two CharaAnime keys are equal, instead of the
	/// key type's default equality.
	/// </summary>
	private Dictionary<CharaAnime, Dictionary<exSpriteAnimation, string[]>> optionAnimeTable = new Dictionary<CharaAnime, Dictionary<exSpriteAnimation, string[]>>(CharaAnimeComparer.Default);
	/// <summary>
	/// Keyed the opposite way to optionAnimeTable, going from exSpriteAnimation to CharaAnime.
	/// </summary>
	private Dictionary<exSpriteAnimation, List<CharaAnime>> obj2optionAnime = new Dictionary<exSpriteAnimation, List<CharaAnime>>();
	private CharaAnime prevAnime;
	/// <summary>
	/// These readonly statics have no initializer here, so only a static initializer or static
	/// constructor of this class can assign them.
	/// </summary>
	private static readonly Dictionary<CharaAnime, string[]> anime2names;
	private static readonly Dictionary<string, List<KeyValuePair<CharaAnime, string[]>>> option2anime;
	private static readonly Dictionary<CharaAnime, List<TOOL_ANIME_DEF>> anime2toolAnimeDef;
	/// <summary>
	/// Static, so this table and the key below are shared by every instance rather than kept per
	/// character.
	/// </summary>
	private static Dictionary<SyncSpecificPartKey, string> m_SyncSpecificPartsTable;
	private static SyncSpecificPartKey s_SearchKey;
	private Dictionary<string, Color> toolColorSpecific = new Dictionary<string, Color>();
	private CharacterLayer characterLayer;
	private List<exSpriteAnimation> playingToolAnime = new List<exSpriteAnimation>();
	private exSprite nail;
	private ParticleEmitter jidandaParticle;
	[SerializeField]
	public GameObject shadow;
	private exSprite shadowSprite;
	private exSprite mabuta;
	private Color? mabutaColor;
	[SerializeField]
	private bool skipShadow;
	[SerializeField]
	private bool noCreatedChildObject;
	private static readonly Dictionary<CharaAnime, Dictionary<int, SoundManager.SE>> soundDefTable;
	private Dictionary<int, System.Action> callbackTable = new Dictionary<int, System.Action>();
	public static bool PlayRunningSE;
    /// <summary>
    /// Keys are compared through a new SyncSpecificPartKeyComparer, not through the key type's
    /// default equality.
    /// </summary>
    private Dictionary<SyncSpecificPartKey, exSprite> m_CacheSyncSpecificSprite = new Dictionary<SyncSpecificPartKey, exSprite>(new SyncSpecificPartKeyComparer());
    /// <summary>
    /// NonSerialized keeps Unity from saving this public color with the scene or prefab, so every
    /// instance starts at white.
    /// </summary>
    [System.NonSerialized]
    public Color handMaskColor = Color.white;
    [System.NonSerialized]
    public Color handFrontRightColor = Color.white;
    /// <summary>
    /// Created with an initial capacity of 7 entries.
    /// </summary>
    private Dictionary<string, ChildObject> m_ActiveChildObject = new Dictionary<string, ChildObject>(7);
    private HashSet<string> m_DisableChildObject = new HashSet<string>();
	private Character chara;
	private CharacterAccessoryManager accessoryManager;
	/// <summary>
	/// Serialized for the Inspector and separate from animeRepeat, though both start at -1.
	/// </summary>
	[SerializeField]
	private int _animeRepeat = -1;
	[SerializeField]
	private CharaAnime _currentAnime;
	private exSpriteAnimState accessoryAnimeState;
	private bool ___stopAnime;
	/// <summary>
	/// These statics have no initializer, so they stay null until assigned.
	/// </summary>
	private static Dictionary<string, ChildObjectCache> s_ChildObjectCache;
	private static Dictionary<string, Color32> fixedColorObjects;
	private static Dictionary<string, int> dil;
}
