using UnityEngine;

/// <summary>
/// The seed bag object of the flower seed animation.
/// </summary>
public class FlowerSeed : MonoBehaviour
{
}
