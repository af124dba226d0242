/// <summary>
/// Holds roll chances as whole percents (0 to 100 by the existing comments) plus the sleep-time
/// range in seconds; the percent fields only hold values, so any pairing or summing of them is up
/// to their readers.
/// </summary>
public class CatParam : DataClassBase {
	//누비기 중일 때 꼬리 흔들기 비중(%)
	public int TumbleInWalking;
	//누비기 중일 때 수면 비중(%)
	public int SleepInWalking;
	//누비기 중일 때 기다리기 비중(%)
	public int WaitInWalking;
	//누비기 중일 때 악세사리 모션 비중(%)
	public int AccessoryMotionInWalking;
	//누비기 중일 때 탭했을 때 기뻐하는 비중(%)
	public int GladInWalkingTap;
	//누비기 중일 때 탭했을 때 꼬리흔들 비중(%)
	public int TumbleInWalkingTap;
	// 누비기 중일 때 탭했을 때 무서워하는 비중(%) 
	public int AngryInWalkingTap;	
	// 꼬리 흔들기 도중 탭했을 때 무서워하는 비중(%)
	public int AngryInTapTumble;	
	// 점프 다하고 꼬리 흔들때 비중(%)
	public int TumbleAfterJump;
	// 꼬리흔들기 한 뒤 무서워하는 비중(%)
	public int AngryAfterTapTumble;
	// 핥핥핥 비중(%)
	public int WipeAfterDestroy;
	// 보급품 핥츄 비중(%)
	public int Feed1;
	/// <summary>
	/// Unlike Feed1, this percent has no comment of its own; nothing here ties Feed1 and Feed2 to a
	/// shared total.
	/// </summary>
	public int Feed2;
	// 핥핥핥 비중(%)
	public int WipeAfterFeed;
	// 부옇게 했을 때 무서워하는 비중(%)
	public int AngryInContainDecoparts;
	// 부옇게 하지 않았을 때 무서워하는 비중(%)
	public int AngryInNouseDecoparts;
	// 부옇게 하지 않았을 때 수면 비중(%)
	public int SleepInNouseDecoparts;
	// 수면 중 탭했을 때 무서워하는 비중(%)
	public int AngryInSleeping;
	// 다시 잠을 잘 비중(%)
	public int ReSleep;
	// 벤치에서 중앙에서 잠 잘 비중(%)
	public int CenterSleepOnWhiteBench;
	// 최소 수면 시간(초)
	public float MinSleepTime;
	// 최대 수면 시간(초)
	public float MaxSleepTime;
};//class CatParam
