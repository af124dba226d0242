using UnityEngine;

/// <summary>The item icon the touch controller shows where an item is used on the island.</summary>
public class UseItemAnimation : MonoBehaviour
{
}
