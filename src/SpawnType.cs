/// <summary>
/// Spawn roles: citizen, criminal or police, in declared order.
/// </summary>
public enum SpawnType {
	Citizen,
	Criminal,
	Police
}
