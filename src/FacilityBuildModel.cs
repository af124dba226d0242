/*
 * Serializable list of int values for running facilities, empty by default.
 */
using System;
using System.Collections.Generic;

[Serializable()]
public class FacilityBuildModel
{
	public List<int> isRunningFacility = new List<int>();
}
