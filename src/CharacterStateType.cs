/// <summary>
/// What a character state is for: Free states are the cat's own idling and wandering, Work states
/// are jobs it was sent to, Play states are decorations it is using.
/// </summary>
public enum CharacterStateType
{
	Free,
	Work,
	Play,
}
