using UnityEngine;

/// <summary>
/// The drawing book on the easel (its own object, whose sprite and collider the easel mirrors
/// when the easel is turned).
/// </summary>
public class EaselController : MonoBehaviour
{
}
