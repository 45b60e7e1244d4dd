/// <summary>
/// Kinds of damage; Null comes first, so default(DamageIndex) is Null.
/// </summary>
public enum DamageIndex {
	Null,
	Melee,
	Gun,
	Explosion,
	Collision
}
