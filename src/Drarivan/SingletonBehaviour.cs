/*
 * Gives each subclass T a static instance: Awake stores the component, and Instance falls back to
 * FindObjectOfType while none is stored.
 */
using UnityEngine;

namespace Drarivan
{
	public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T instance;
		
		public static bool hasInstance { get { return instance != null; } }
		
		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType(typeof(T)) as T;
				}
				return instance;
			}
		}

		private void Awake()
		{
			instance = this as T;
		}
	}
}
