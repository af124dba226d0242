/*
 * Holds one mission's data, either empty or copied from a received server model, with helpers that
 * read the category and build a key that identifies the mission across lists.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MissionModel : BaseModel<MissionModel> {
	
	public int mid;
	public string iconName;
	public MissionType missionType;
	public string description;
	public int count;
	public List<int> targetList;
	public int targetCount;
	public float remaining;
	public bool isNew;
	public List<RewardModel> rewards;
	public int point;
	public bool updated;
	public  Category category;
	public bool force;

	public enum Category{
		DEFAULT,
		EVENT,
		DAILY,
	}

	public class RewardModel{
		public int id = -1;
		public int c;
	}

	public MissionModel(){}

	public MissionModel( MissionReceiveModel.ReceiveModel param ){
		mid = param.id;

		try{
			// A type string that does not parse, or any other failure, falls back to
			// MissionType.NONE.
			MissionType type = (MissionType)Enum.Parse(Type.GetType("MissionType") , param.type );
			missionType = type;
		}catch(Exception){
			missionType = MissionType.NONE;
		}

		description = param.description;
		count = param.count;
		targetCount = param.targetCount;
		targetList = param.targetList;
		// An empty list replaces missing or empty rewards, so later code such as GetLog can read
		// rewards.Count without a null check.
		if (param.rewards != null && param.rewards.Count > 0) {
			rewards = param.rewards;
		} else {
			rewards = new List<RewardModel>();
		}
		iconName = param.iconName;
		point = param.point;
		remaining = param.remainingTime;
		category = param.category;
		updated = false;
		force = param.force;
	}

	public bool isDaily{
		get{ return category == Category.DAILY; }
	}

	public bool isEvent{
		get{ return category == Category.EVENT; }
	}

	public string key{
		//各リストから個々のミッションを特定するためのキー
		get{ return category + "_" + mid;}
	}

	public string GetLog(){
		string log = string.Empty;

		log += "category=" + category + ",";
		log += "mid=" + mid + ",";
		log += "type=" + missionType + ",";

		// Only the first reward is logged, as id/count.
		if(rewards.Count >= 1){
			log += "rew=" + rewards[0].id + "/";
			log += rewards[0].c + ",";
		}

		log += "icon=" + iconName + ",";

		return log;
	}


}
