/*
 * Exposes the fishery's boat, route and result tables held by FisheryController's single instance,
 * each read as a new list.
 */
using System.Collections.Generic;

/// <summary>
/// The fishery's boats, routes and catches, as FisheryController's tables hold them.
/// </summary>
public static class FisherySettings
{
	public static List<FisheryBoatParam.Param> FISHERY_BOAT_PARAMS
	{
		// Each read copies the table's array into a new list, so adding or removing entries leaves
		// the table unchanged, though the Param rows themselves are shared.
		get { return new List<FisheryBoatParam.Param>(FisheryController.sInstance.m_FisheryBoatParam.Params); }
	}

	public static List<FisheryRouteParam.Param> FISHERY_ROUTE_PARAMS
	{
		get { return new List<FisheryRouteParam.Param>(FisheryController.sInstance.m_FisheryRouteParam.Params); }
	}

	public static List<FisheryResultParam.Param> FISHERY_RESULT_PARAMS
	{
		get { return new List<FisheryResultParam.Param>(FisheryController.sInstance.m_FisheryResultParam.Params); }
	}
}
