using UnityEngine;

/// <summary>The arrows around a decoration being moved; the touch controller places the move buttons by it.</summary>
public class AssistArrow : MonoBehaviour
{
}
