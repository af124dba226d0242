namespace Drarivan.Models
{
	/// <summary>
	/// A kind of hidden object of a hide-and-seek event: its id (sent with a find), the name of its
	/// prefab under Resources/HideSeekEvent/, its weight in the draw and the seconds it waits to be
	/// found.
	/// </summary>
	public class UserHideSeekEventObjectModel
	{
		public int id;
		public string name;
		public float weight;
		public float lifeTime;
	}
}
