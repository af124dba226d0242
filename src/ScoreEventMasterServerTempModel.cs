/*
 * Holds score event master lists from the server. SetServerParameters replaces both the event list
 * and the point-ratio list with those carried by a ServerParameterModel.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スコアイベント情報(サーバーマスター)
/// </summary>
[System.Serializable()]
public class ScoreEventMasterServerTempModel
{
	//スコアイベント共通情報
	public List<ScoreEventMasterServerModel>
						EVENT_LISTPARTS = new List<ScoreEventMasterServerModel>();

	//スコアイベント加算比率情報
	public List<ScoreEventItemPointMasterServerModel>
						POINT_LISTPARTS = new List<ScoreEventItemPointMasterServerModel>();

	public void SetServerParameters(
		ServerParameterModel param = null,
		bool boot = false)
	{
		// param is read directly, so it must be non-null despite its null default. Both lists are
		// taken by reference, and a null list from param stays null.
		EVENT_LISTPARTS =
			param.SCORE_EVENT_INFO_LIST;
		if(EVENT_LISTPARTS != null)
		{
		}

		//ポイント加算比率情報
		POINT_LISTPARTS
			= param.SCORE_EVENT_INFO_POINT_LIST;
		if(POINT_LISTPARTS != null)
		{
		}
	}

	private void DumpOrderListParts()
	{
	}
}
