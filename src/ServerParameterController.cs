/*
 * Fetches server parameters once, when the boot scene starts, and hands the result to the fishery
 * settings and to the four public parameter models. The request posts the user id, and both
 * callbacks end by setting the two ServerParameterLoadState flags, so other code can wait on
 * m_HasServerParamLoaded and then check m_IsServerRequestSuccess.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

public class ServerParameterController : EL_Singleton<ServerParameterController>
{
	public static ServerParameterController I
	{
		get
		{
			return GetInstance();
		}
	}
	protected override void Initialize ()
	{

	}

	public OrderPresentServerParameterModel ORDER_PRESENT_EVENT_PARAM;
	public OrderListCSVModel ORDER_LIST_CSV_MODEL_PARAM;
	public ItemGetCountEventMasterServerTempModel ITEM_GET_COUNT_EVENT_PARAM;
	public ScoreEventMasterServerTempModel SCORE_EVENT_PARAM;

	void Start()
	{
		// The load runs only in the scene named "boot".
		if(Application.loadedLevelName.Equals("boot"))
		{
			StartCoroutine(this.StartLoadServerParameter());
		}
	}

	private IEnumerator StartLoadServerParameter()
	{
		// Delays the request by one frame.
		yield return null;

		Singleton<HTTPRequest2>.I.RequestAPI<ServerParameterModel>
		(
			"/parameter/get",
			HTTP.MakePostParams2(
				"userId", PlayerController.GetUserId().ToString()
			),
			result =>
			{
				FisherySettingsModel.SetServerFisheryParameters(result);
				ORDER_PRESENT_EVENT_PARAM.SetServerOrderPresentParameters(result);
				ORDER_LIST_CSV_MODEL_PARAM.SetServerParameters(result);
				ITEM_GET_COUNT_EVENT_PARAM.SetServerParameters(result);
				SCORE_EVENT_PARAM.SetServerParameters(result);
				// The flags are set only after every model is filled, so code that sees the loaded
				// flag finds the data already in place.
				ServerParameterLoadState.m_HasServerParamLoaded = true;
				ServerParameterLoadState.m_IsServerRequestSuccess = true;
			},
			() =>
			{
				// On failure only the fishery settings and the order present event are disabled;
				// loaded still becomes true, with success set to false.
				FisherySettingsModel.IsEnable = false;
				ORDER_PRESENT_EVENT_PARAM.IsEnable = false;
				ServerParameterLoadState.m_HasServerParamLoaded = true;
				ServerParameterLoadState.m_IsServerRequestSuccess = false;
				Debug.LogError("Request Error!!!!");
			}
		);
	}

	public void SetParameters()
	{
		// Skips the call when the field is unset.
		if(null != ORDER_PRESENT_EVENT_PARAM){
			ORDER_PRESENT_EVENT_PARAM.SetOrderPresentParameters();
		}
	}
}
