using System.Collections.Generic;

/// <summary>
/// The traveler state the server holds (login and refresh: traveNya): the travelers visiting the
/// island (comeList), the letters (mailList), and how many visitors left since, each of whom makes a
/// fruit tree grow again (leaveCount).
/// </summary>
public class TravelerModel
{
	public List<TravelerCharaModel> comeList = new List<TravelerCharaModel>();
	public List<TravelerMailModel> mailList = new List<TravelerMailModel>();
	public int leaveCount;
}
