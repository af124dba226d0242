using System.Collections.Generic;

/// <summary>
/// The names of the CharaAnime values, made once each: the option tables look parts up by these
/// names every time an animation plays.
/// </summary>
public static class AnimeNameCache
{
	private static Dictionary<CharaAnime, string> s_Names = new Dictionary<CharaAnime, string>();

	public static string ToStringCache(CharaAnime anime)
	{
		string name;
		if (!s_Names.TryGetValue(anime, out name))
		{
			name = anime.ToString();
			s_Names.Add(anime, name);
		}
		return name;
	}
}
