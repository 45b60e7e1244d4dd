/// <summary>
/// Integer behaviour state codes from 1 to 13, plus Null at 0, which is the value a
/// zero-initialised field already holds.
/// </summary>
public static class StateIndex {
	public const int Null = 0;
	public const int Unstuck = 1;
	public const int PullOver = 2;
	public const int Freeze = 3;
	public const int Flee = 4;
	public const int Arrested = 5;
	public const int Waypoint = 6;
	public const int Stop = 7;
	public const int Drive = 8;
	public const int Attack = 9;
	public const int ChaseAttack = 10;
	public const int Rob = 11;
	public const int ChaseRob = 12;
	public const int Wait = 13;
}
