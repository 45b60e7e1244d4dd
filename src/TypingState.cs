/// <summary>
/// Chat typing mode: none, local, global or other.
/// </summary>
public enum TypingState {
	None,
	Local,
	Global,
	Other
}
