/*
 * Spawns shooting star prefabs as children of this object at random intervals and at random points
 * in generatePositionRect, with random speed, angle, scale, life and fade time. While emit is
 * true, it also casts a ray from the current touch or held mouse each frame and taps every
 * ShootingStar the ray passes through. Setting emit to false stops both spawning and tap checks,
 * while existing stars keep running their own Update. Each star's camera comes from a
 * ScreenPlacement on this object, read in Start.
 */
using System;
using UnityEngine;

public class ShootingStarManager : MonoBehaviour
{
	[SerializeField]
	private GameObject shootingStarPrefab;

	/// <summary>
	/// Spawn area in this object's local space.
	/// </summary>
	[SerializeField]
	private Rect generatePositionRect;

	[SerializeField]
	private float minInterval = 0.5f;

	[SerializeField]
	private float maxInterval = 2f;

	[SerializeField]
	private float minSpeed = 50f;

	[SerializeField]
	private float maxSpeed = 100f;

	[SerializeField]
	private float minAngleRange = 10f;

	[SerializeField]
	private float maxAngleRange = 30f;

	[SerializeField]
	private float minScale = 0.5f;

	[SerializeField]
	private float maxScale = 1f;

	[SerializeField]
	private float minAliveTime = 1.5f;

	[SerializeField]
	private float maxAliveTime = 3f;

	[SerializeField]
	private float minFadeoutTime = 0.5f;

	[SerializeField]
	private float maxFadeoutTime = 0.5f;

	private Camera targetCamera;

	[HideInInspector]
	public bool emit = true;

	/// <summary>
	/// Seconds since the last spawn, compared against generateInterval.
	/// </summary>
	private float generateTime;

	private float generateInterval;

	public ShootingStarManager()
	{
	}

	private void _GenerateShootingStar()
	{
		GameObject shootingStar = UnityEngine.Object.Instantiate<GameObject>(this.shootingStarPrefab);
		shootingStar.transform.parent = base.transform;
		Vector3 position = this._GetGeneratePosition();
		shootingStar.transform.localPosition = position;
		float speed = UnityEngine.Random.Range(this.minSpeed, this.maxSpeed);
		float angle = UnityEngine.Random.Range(this.minAngleRange, this.maxAngleRange);
		// Picks the direction from the horizontal position. In the right 30% of the rect the angle
		// is kept, so angle 20 heads left and down (about -0.94, -0.34). In the left 30% it
		// becomes 180 - angle and heads right and down (0.94, -0.34). In between, the choice is
		// 50/50.
		float offsetX = position.x - this.generatePositionRect.xMin;
		if (offsetX > this.generatePositionRect.width * 0.7f)
		{
		}
		else if (offsetX < this.generatePositionRect.width * 0.3f || UnityEngine.Random.Range(0, 2) == 0)
		{
			angle = 180f - angle;
		}
		float scale = UnityEngine.Random.Range(this.minScale, this.maxScale);
		float fadeTime = UnityEngine.Random.Range(this.minFadeoutTime, this.maxFadeoutTime);
		float aliveTime = UnityEngine.Random.Range(this.minAliveTime, this.maxAliveTime);
		shootingStar.GetComponent<ShootingStar>().SetParameter(aliveTime, fadeTime, speed, angle, scale, this.targetCamera);
	}

	private Vector3 _GetGeneratePosition()
	{
		float x = UnityEngine.Random.Range(this.generatePositionRect.xMin, this.generatePositionRect.xMax);
		float y = UnityEngine.Random.Range(this.generatePositionRect.yMin, this.generatePositionRect.yMax);
		return new Vector3(x, y, 0f);
	}

	private void _ResetInterval()
	{
		this.generateTime = 0f;
		this.generateInterval = UnityEngine.Random.Range(this.minInterval, this.maxInterval);
	}

	private void Start()
	{
		this._ResetInterval();
		ScreenPlacement placement = base.GetComponent<ScreenPlacement>();
		// Needs a ScreenPlacement on this object; without one this line throws.
		this.targetCamera = placement.m_Camera;
	}

	private void Update()
	{
		if (!this.emit)
		{
			return;
		}
		this._CheckTap();
		this.generateTime += Time.deltaTime;
		if (this.generateTime < this.generateInterval)
		{
			return;
		}
		this._GenerateShootingStar();
		this._ResetInterval();
	}

	public void AllStarTap()
	{
		// Reaches only active ShootingStar components under this object.
		ShootingStar[] componentsInChildren = base.GetComponentsInChildren<ShootingStar>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			componentsInChildren[i].Tap();
		}
	}

	private void _CheckTap()
	{
		Vector3 tapPosition = Vector3.zero;
		if (Input.touchCount > 0)
		{
			// Only the first touch is used; the mouse position counts only while the button is
			// held.
			tapPosition = Input.touches[0].position;
		}
		else if (Input.GetMouseButton(0))
		{
			tapPosition = Input.mousePosition;
		}
		else
		{
			return;
		}
		if (this.targetCamera != null)
		{
			Ray ray = this.targetCamera.ScreenPointToRay(tapPosition);
			// RaycastAll returns every collider on the ray, so overlapping stars are all tapped,
			// and this repeats every frame the press is held.
			RaycastHit[] raycastHitArray = Physics.RaycastAll(ray);
			for (int i = 0; i < raycastHitArray.Length; i++)
			{
				RaycastHit raycastHit = raycastHitArray[i];
				// Keeps only hits whose object name begins with ShootingStar; Instantiate names a
				// clone after its prefab plus (Clone), so the prefab name must start that way.
				if (raycastHit.transform.name.IndexOf("ShootingStar") != 0)
				{
					continue;
				}
				ShootingStar star = raycastHit.collider.gameObject.GetComponent<ShootingStar>();
				if (star != null)
				{
					star.Tap();
				}
			}
		}
	}
}
