using UnityEngine;

/// <summary>
/// Gives the current position of something that moves (a gondola seat, a horse, a cup), so that a
/// character's motion can follow it frame by frame.
/// </summary>
public delegate Vector3 GetBasePositionDelegate();
