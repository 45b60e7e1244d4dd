/// <summary>
/// Who must observe a crime: nobody, only police, or anyone.
/// </summary>
public enum CrimeWitness {
	None,
	Police,
	Any
}
