using UnityEngine;

/// <summary>
/// Singleton access for a component type: EL_Singleton&lt;T&gt;.GetInstance() (or I) finds the scene's
/// T, for any MonoBehaviour type, through Drarivan.SingletonBehaviour; as a base class it also
/// runs the subclass's Initialize when its object awakes.
/// </summary>
public class EL_Singleton<T> : Drarivan.SingletonBehaviour<T> where T : MonoBehaviour
{
	public static T GetInstance()
	{
		return Instance;
	}

	public static T I
	{
		get
		{
			return Instance;
		}
	}

	protected virtual void Initialize()
	{
	}

	private void Awake()
	{
		Initialize();
	}
}
