/// <summary>
/// Rules for one kind of damage; GameMan.damageTypes holds one per DamageIndex, in its order.
/// </summary>
[System.Serializable]
public class DamageType {
	// Chance that a hit knocks a player in a setable stance down.
	public float fallChance;
}
