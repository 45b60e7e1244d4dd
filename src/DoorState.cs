/// <summary>
/// Byte door states: open is zero, then locked, then bombing.
/// </summary>
public static class DoorState {
	public const byte Open		  = 0;
	public const byte Locked 	  = 1;
	public const byte Bombing	  = 2;
}
