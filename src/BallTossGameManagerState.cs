/// <summary>
/// Where the ball-toss round of all stands is (BallTossGameManager.m_State).
/// </summary>
public enum BallTossGameManagerState
{
	ACCEPTING_NEVER,
	ACCEPTING,
	WAIT_ALL_READY,
	COUNTDOWN,
	GAMING,
	RESULTING,
}
