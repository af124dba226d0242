/// <summary>The rest of SoundManager: the sub index that a placed object's looping sounds go by.</summary>
public partial class SoundManager
{
	/// <summary>The sub index a placed object's sounds go by (from its map coordinate); -1 without one.</summary>
	public static int ObjectManagerToSubIndex(ObjectManager objectManager)
	{
		if (objectManager == null)
		{
			return -1;
		}
		return 1000000 + objectManager.m_Coord.x * 1000 + objectManager.m_Coord.y;
	}
}
