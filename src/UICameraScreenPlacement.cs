/*
 * Points the placement at the UICamera object's camera, when one exists, before the base Awake
 * runs.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UICameraScreenPlacement : ScreenPlacement
{
    void Awake()
    {
		if (GameObject.Find("UICamera") != null) m_Camera = GameObject.Find("UICamera").GetComponent<Camera>();
        base.Awake();
    }
}
