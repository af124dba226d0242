/// <summary>
/// Where one ball-toss stand is in a round (BallTossGame.m_State).
/// </summary>
public enum BallTossGameState
{
	UNKNOWN,
	NOT_ENTRY,
	WAIT_READY,
	COUNTDOWN,
	GAMING,
	RESULTING,
}
