/// <summary>
/// One row of GameMan's crime table. The table passes the repeat delay and the jail time; the
/// fine is a dollar per second of jail time, and an offense stays on record for five times its
/// jail time.
/// </summary>
public class CrimeType {
	public byte index;
	public string crimeName;
	public CrimeWitness witness;
	// Seconds in which the same crime is not counted again.
	public float repeatDelay;
	public int jailtime;
	public int fine;
	// Seconds an offense stays on record.
	public int timeLimit;
	// A serious crime costs a police player the job; police ignore the others.
	public bool serious;

	public CrimeType(byte index, string crimeName, CrimeWitness witness, float repeatDelay, int jailtime, bool serious) {
		this.index = index;
		this.crimeName = crimeName;
		this.witness = witness;
		this.repeatDelay = repeatDelay;
		this.jailtime = jailtime;
		this.serious = serious;
		fine = jailtime;
		timeLimit = 5 * jailtime;
	}
}
