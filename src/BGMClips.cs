/// <summary>The background music clips (Resources/Sound/BGM/&lt;name&gt;) that SoundManager plays.</summary>
public enum BGMClips
{
	BGM_Game_DL,
	BGM_Opening,
	BGM_Opening_Island2_DL,
	BGM_FriendIsland_DL,
	BGM_Exchange_DL,
	BGM_FishDictionary_DL,
	BGM_MissionBoard_DL,
}
