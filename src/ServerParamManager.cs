using UnityEngine;

/// <summary>
/// Hands the server parameters (/parameter/get) and the traveler state from login or refresh to
/// the systems that nothing else feeds: the collaboration events' settings, the load-state flags
/// and the traveler controller. I is null while no manager is in the scene.
/// </summary>
public class ServerParamManager : Singleton<ServerParamManager>
{
	protected override void Initialize()
	{
	}

	public void SetParam(ServerParameterModel param)
	{
		FunassyiParameterModel.SetServerFunassyiParameters(param);
		PKidsParameterModel.SetServerPKidsParameters(param);
	}

	/// <summary>
	/// No parameters came (offline): the events fall back to their own defaults.
	/// </summary>
	public void SetDefault()
	{
		FunassyiParameterModel.SetServerFunassyiParameters(null);
		PKidsParameterModel.SetServerPKidsParameters(null);
	}

	public void OnLoadComplete(bool isSuccess)
	{
		ServerParameterLoadState.m_HasServerParamLoaded = true;
		ServerParameterLoadState.m_IsServerRequestSuccess = isSuccess;
	}

	/// <summary>
	/// The traveler state from the server; null after a failed request.
	/// </summary>
	public void SetParamTraveler(TravelerModel traveler)
	{
		TravelerController controller = EL_Singleton<TravelerController>.GetInstance();
		if (controller != null)
		{
			controller.SetParam(traveler);
		}
	}

	/// <summary>
	/// Rebuilds the travelers at the base once the server has answered (isSuccess: it answered
	/// without error).
	/// </summary>
	public void SetupTraveler(bool isSuccess)
	{
		TravelerController controller = EL_Singleton<TravelerController>.GetInstance();
		if (controller != null)
		{
			controller.UpdateBasePoint(isSuccess);
		}
	}
}
