/// <summary>
/// Connection id markers: zero signals an error, minus one marks the serverside.
/// </summary>
public static class Connection {
	public const int Error = 0;
	public const int Serverside = -1;
}
