using UnityEngine;

/// <summary>
/// A colour swatch beside a florist item's material in the processing facility panel.
/// </summary>
public class FlowerColorPalette : MonoBehaviour
{
}
