/// <summary>
/// Formats a count of seconds either as a clock string or as number-and-unit text fetched from
/// GameString, where the minute unit depends on the last digit. It also wraps long text by
/// inserting line feeds at fixed intervals.
/// </summary>
public class UIUtility
{
	public UIUtility()
	{
	}

	/**
	 * 日版时间格式为：XX小时XX分XX秒（使用本地语言），否则为 HH:MM:SS
	 **/
	public static string ConvertTime(int time, bool japaneseFlag = false)
	{
		int hourPart = time / 3600;
		int minutePart = (time - hourPart * 3600) / 60;
		// For example, 3725 gives 1, 2 and 5, which formats as "01:02:05". Under an hour, the hour
		// field is left out, so 125 gives "02:05".
		int secondPart = time - hourPart * 3600 - minutePart * 60;
		
		string text = string.Empty;
		
		if (japaneseFlag)
		{
			// Zero parts are skipped, so a time of 0 yields an empty string.
			if (hourPart > 0)
				text += hourPart + GameString.GetString("HOUR", false, true);
			
			if (minutePart > 0)
				text += minutePart + GetMinutesType(minutePart);
			
			if (secondPart > 0)
				text += secondPart + GameString.GetString("SECOND", false, true);
		}
		else
		{
			if (hourPart > 0)
			{
				text += hourPart < 10 ? "0" : string.Empty;
				text += hourPart + ":";
			}
			
			text += minutePart < 10 ? "0" : string.Empty;
			text += minutePart + ":";
			
			text += secondPart < 10 ? "0" : string.Empty;
			text += secondPart;
		}

		return text;
	}
	
	//分钟要根据个位数不同而用不同的单位
	private static string GetMinutesType(int m)
	{
		// This is the last digit, the same as m % 10. For example, 25 gives 5 and uses MINUTES1,
		// while 0 and 1 fall to the default.
		int n = m-m/10*10;
		switch(n)
		{
		case 2:
		case 5:
		case 7:
		case 9:
			return GameString.GetString("MINUTES1", false, true);
		case 3:
		case 4:
		case 6:
		case 8:
		default:
			return GameString.GetString("MINUTES2", false, true);
		}
	}
		
	// input text
	// output text with '\n' inserted after every lineMaxCount characters
	public static string AutoLineFeed(string text, int lineMaxCount = 12)
	{	
		int max = lineMaxCount;
		int i = 1;
		string feed = "\n";
		
		if (Property.LanguageIndex != 0)
		{
			max *= 2;
		}
		
		while(true)
		{
			// Each earlier feed shifts later positions. With max 12, feeds go in at 12, 25 and 38.
			// A text of exactly max characters still gets a trailing feed.
			int index = max * i + (i - 1) * feed.Length;
			
			if (text.Length >= index)
			{
				text = text.Insert(index, feed);
			}
			else
			{
				break;
			}
			i ++;
		}

		return text;
	}
}
