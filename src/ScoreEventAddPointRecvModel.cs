/*
 * Score event point-add model deriving from BaseModel, carrying an event ID, a new-achievement
 * flag, an item ID list and a point total.
 */
using System;
using System.Collections.Generic;

[Serializable()]
public class ScoreEventAddPointRecvModel : BaseModel <ScoreEventAddPointRecvModel>
{
	public string scoreEventId;
	public bool hasNewAchieve = false;
	public List<int> itemIdList = new List<int>();
	public int totalPoint = 0;

	public ScoreEventAddPointRecvModel()
	{

	}

	/// <summary>
	/// A call with no arguments binds to the parameterless constructor, which keeps the field
	/// initializers.
	/// </summary>
	public ScoreEventAddPointRecvModel(string scoreEventId="",bool hasNewAchieve = false,List<int> itemIdList =null,int totalPoint=0)
	{
		this.scoreEventId = scoreEventId;
		this.hasNewAchieve = hasNewAchieve;
		// A null list is replaced with a new empty one, so this constructor never leaves
		// itemIdList null.
		if(itemIdList == null)
			itemIdList = new List<int>();
		this.itemIdList = itemIdList;
		this.totalPoint = totalPoint;
	}
}
