using System.Collections;
using UnityEngine;

/// <summary>
/// The game's wrapper over the device's location service, for searching friends nearby
/// (SearchMeowingDialog): StartAcquiringLocation asks the device for the position, IsCompleted
/// waits for the answer, and CurrentStatus tells how it went. This build has no location service
/// (no permission, no device), so every attempt ends FAILED with no position.
/// </summary>
public class LocationManager : Singleton<LocationManager>
{
	public enum STATUS
	{
		NONE,
		ACQUIRING,
		COMPLETE,
		FAILED,
		TIME_OUT,
	}

	public STATUS CurrentStatus { get; private set; }
	public double Latitude { get; private set; }
	public double Longitude { get; private set; }

	protected override void Initialize()
	{
		InitStatus();
	}

	public void InitStatus()
	{
		CurrentStatus = STATUS.NONE;
		Latitude = 0;
		Longitude = 0;
	}

	/// <summary>
	/// Asks for the device's position; with no location service the attempt fails at once.
	/// </summary>
	public IEnumerator StartAcquiringLocation()
	{
		CurrentStatus = STATUS.ACQUIRING;
		yield return null;
		CurrentStatus = STATUS.FAILED;
	}

	/// <summary>
	/// Waits until the attempt has ended.
	/// </summary>
	public IEnumerator IsCompleted()
	{
		while (CurrentStatus == STATUS.ACQUIRING)
		{
			yield return null;
		}
	}

	/// <summary>
	/// The text that identifies the position sent with the search (latitude and longitude).
	/// </summary>
	public string GenerateLocationDataHash()
	{
		return Latitude.ToString("R") + "," + Longitude.ToString("R");
	}
}
