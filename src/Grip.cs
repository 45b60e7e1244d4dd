/// <summary>
/// Hand or weapon poses, starting with None as the default.
/// </summary>
public enum Grip {
	None,
	Surrender,
	Arrested,
	Pistol,
	Rifle,
	Shotgun
}
