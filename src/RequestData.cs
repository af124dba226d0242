/*
 * Plain data holder pairing a number with a name.
 */
using UnityEngine;

public class RequestData
{
	public int number;
	public string name;
}
