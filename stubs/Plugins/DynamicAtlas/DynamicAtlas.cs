// Stand-in for the in-house dynamic-atlas plug-in (namespace DynamicAtlas), which loads sprite pictures into
// atlases at run time by priority and blits them in. Here a picture (a blank placeholder) is in its atlas as soon
// as its load is asked for (see exSprite.LoadDynamicSprite), so a loaded sprite's blit is complete.
namespace DynamicAtlas
{
	public class ResourceLoader
	{
		// Load order: lower numbers load first (ObjectManager computes 0..14 by distance). The game writes some
		// levels under several names; each name is given the level its meaning implies.
		public enum PRIORITY
		{
			IMMEDIATE = 0,
			MAX = 0,
			ALWAYS = 0,
			IMPORTANT = 1,
			TOP_2 = 2,
			DIALOG = 2,
			HIGH = 3,
			PRIORITY_HIGH = 3,
			HIGH_3 = 3,
			LEVEL_3 = 3,
			PRIORITY_3 = 3,
			SYNCHRONIZATION_NPC = 3,
			SAME_CHARA_BODY = 3,
			MEDIUM = 5,
			NORMAL = 6,
			DEFAULT = 6,
			PRIORITY_NORM = 6,
			STACK_NORMAL = 6,
			NORMAL3D = 6,
			LOW = 10,
			Low = 10,
		}
	}

	public static class DynamicSpriteManager
	{
		// Whether the sprite's picture has been blitted into its dynamic atlas (always so on a static atlas).
		public static bool NotifyBlitComplete(exSprite sprite)
		{
			return sprite != null && sprite.IsLoadComplete();
		}

		// The same, for the picture with this name on the sprite.
		public static bool NotifyBlitComplete(exSprite sprite, string textureName)
		{
			return NotifyBlitComplete(sprite) && sprite.textureName == textureName;
		}
	}

	public static class DynamicAtlasManager
	{
		// Whether dynamic atlases are kept compressed; only kept, as nothing is drawn.
		public static bool IsCompressAtlas;
	}
}
