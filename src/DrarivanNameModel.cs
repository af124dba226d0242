/*
 * Serializable holder for an array of name strings, empty by default.
 */
using System;
using UnityEngine;

[Serializable()]
public class DrarivanNameModel
{
	public string[] names = new string[0];
}
