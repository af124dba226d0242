/*
 * Checks a caught fish's three achievement slots against the fish's configured goals and builds
 * their display text. CheckAchievement tests size, count, rod and no-miss goals;
 * CheckFisheryAchievement tests only size and count. Both update only slots still at NONE and
 * return the record, so a completed slot keeps its state.
 */
using UnityEngine;

public class FishingAchievement : MonoBehaviour {
	
	#region INITIALIZER 
	public static FishingModel.FishRecord CheckAchievement(FishingModel.FishRecord record, FishListParam.InnerClass fishInfo, ItemList equipRod, int missCount){
		// 以前の記録で達成されていなかったら
		if(record.achieve1_state == (int)FishingAchievementState.NONE){
			record.achieve1_state = _CheckAchievement(record, fishInfo.Achieve1, fishInfo.Achieve1Value, equipRod, missCount);
		}
		
		// 以前の記録で達成されていなかったら
		if(record.achieve2_state == (int)FishingAchievementState.NONE){
			record.achieve2_state = _CheckAchievement(record, fishInfo.Achieve2, fishInfo.Achieve2Value, equipRod, missCount);
		}
		
		// 以前の記録で達成されていなかったら
		if(record.achieve3_state == (int)FishingAchievementState.NONE){
			record.achieve3_state = _CheckAchievement(record, fishInfo.Achieve3, fishInfo.Achieve3Value, equipRod, missCount);
		}
		return record;
	}
	
	/// <summary>
	/// Maps one goal type to COMPLETE or NONE. Size goals use float.Parse and count goals use
	/// int.Parse, so a malformed value throws. Rod goals resolve targetValue as an item name
	/// through GameController, and unlisted types return NONE.
	/// </summary>
	private static int _CheckAchievement(FishingModel.FishRecord record, FishingAchievementType type, string targetValue, ItemList equipRod, int missCount){
		switch(type){
		// サイズ
		case FishingAchievementType.SCALE:
			if(record.size >= float.Parse(targetValue)){
				return (int)FishingAchievementState.COMPLETE;
			}
			break;
		// 釣った数
		case FishingAchievementType.COUNT:
			if(record.count >= int.Parse(targetValue)){
				return (int)FishingAchievementState.COMPLETE;
			}
			break;
		// 竿
		case FishingAchievementType.ROD:
			// Completes only if the equipped rod is exactly the item named by targetValue.
			if(equipRod == GameController.GetItemNameByName(targetValue)){
				return (int)FishingAchievementState.COMPLETE;
			}
			break;
		// 無失敗 
		case FishingAchievementType.NOMISS:
			// Completes only when missCount is 0.
			if(missCount == 0){
				return (int)FishingAchievementState.COMPLETE;
			}
			break;
		}
		return (int)FishingAchievementState.NONE;
	}	
	
	public static FishingModel.FishRecord CheckFisheryAchievement(FishingModel.FishRecord record, FishListParam.InnerClass fishInfo){
		// 以前の記録で達成されていなかったら
		if(record.achieve1_state == (int)FishingAchievementState.NONE){
			record.achieve1_state = _CheckFisheryAchievement(record, fishInfo.Achieve1, fishInfo.Achieve1Value);
		}
		
		// 以前の記録で達成されていなかったら
		if(record.achieve2_state == (int)FishingAchievementState.NONE){
			record.achieve2_state = _CheckFisheryAchievement(record, fishInfo.Achieve2, fishInfo.Achieve2Value);
		}
		
		// 以前の記録で達成されていなかったら
		if(record.achieve3_state == (int)FishingAchievementState.NONE){
			record.achieve3_state = _CheckFisheryAchievement(record, fishInfo.Achieve3, fishInfo.Achieve3Value);
		}
		return record;
	}
	
	/// <summary>
	/// Same checks as _CheckAchievement but without equipment or miss data, so ROD and NOMISS goals
	/// stay NONE here.
	/// </summary>
	private static int _CheckFisheryAchievement(FishingModel.FishRecord record, FishingAchievementType type, string targetValue){
		switch(type){
		// サイズ
		case FishingAchievementType.SCALE:
			if(record.size >= float.Parse(targetValue)){
				return (int)FishingAchievementState.COMPLETE;
			}
			break;
		// 釣った数
		case FishingAchievementType.COUNT:
			if(record.count >= int.Parse(targetValue)){
				return (int)FishingAchievementState.COMPLETE;
			}
			break;
		// 竿と失敗はここでは見ない
		case FishingAchievementType.ROD:
		case FishingAchievementType.NOMISS:
			break;
		}
		return (int)FishingAchievementState.NONE;
	}
	#endregion
	
	public static string GetAchievementText(ItemList fish, int achieveNum){
		// achieveNum 1 and 2 pick those slots; any other value falls through to slot 3.
		var fishInfo = FishingController.GetFishParam(fish);
		var type = (achieveNum == 1)? fishInfo.Achieve1
									:((achieveNum == 2)? fishInfo.Achieve2
										: fishInfo.Achieve3);
		var targetValue = (achieveNum == 1)? fishInfo.Achieve1Value
											:((achieveNum == 2)? fishInfo.Achieve2Value
												: fishInfo.Achieve3Value);
		switch(type){
		// サイズ
		case FishingAchievementType.SCALE:
			// Size goals wrap the value in the centimeter format before inserting it into the goal
			// text. Rod goals look up the value as a string key.
			return string.Format(GameString.GetString("FISHING_ACHIEVE_1"),
								string.Format(GameString.GetString("Centimeter"),
											targetValue));
		// 釣った数
		case FishingAchievementType.COUNT:
			return string.Format(GameString.GetString("FISHING_ACHIEVE_2"),
								targetValue);
		// 竿
		case FishingAchievementType.ROD:
			return string.Format(GameString.GetString("FISHING_ACHIEVE_3"),
								GameString.GetString(targetValue));
		// 無失敗 
		case FishingAchievementType.NOMISS:
			return GameString.GetString("FISHING_ACHIEVE_4");
		}
		// Types without a case get the placeholder text.
		return GameString.GetString("QuestionMark_3");
	}
}
