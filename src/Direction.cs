/// <summary>
/// Traffic axis; World.GetIntersectionColor gives the two axes opposite light phases.
/// </summary>
public enum Direction {
	Longitude,
	Latitude
}
