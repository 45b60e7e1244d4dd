/// <summary>
/// Byte codes for crimes from 1 to 13, plus Null at 0. Null is the value an unset or zero-filled
/// byte already holds.
/// </summary>
public static class CrimeIndex {
	public const byte Null = 0;
	public const byte Obstruction = 1;
	public const byte Intoxication = 2;
	public const byte Intimidation = 3;
	public const byte DUI = 4;
	public const byte IllegalContraband = 5;
	public const byte GrandTheftAuto = 6;
	public const byte Robbery = 7;
	public const byte Assault = 8;
	public const byte PrisonBreak = 9;
	public const byte ArmedAssault = 10;
	public const byte Demolition = 11;
	public const byte GrandLarceny = 12;
	public const byte Murder = 13;
}
