/// <summary>
/// Byte-sized message ids numbered 0 to 67 with no gaps and no repeats, so a message id fits in a
/// single byte with 188 values left unused. Because these are byte constants rather than enum
/// members, they can be written to and compared with raw bytes without casts. Being const, their
/// values are compiled into every assembly that uses them. Renumbering or inserting one means
/// rebuilding all of those assemblies, and changing both ends of the connection together, or ids
/// will be read as the wrong message.
/// </summary>
public static class ClPacket {
	public const byte VoiceChat = 0;
	public const byte UpdateTime = 1;
	public const byte AddEntity = 2;
	public const byte DestroyEntity = 3;
	public const byte DeactivateEntity = 4;
	public const byte ActivateEntity = 5;
	public const byte SetDoor = 6;
	public const byte UpdateSmooth = 7;
	public const byte GetJob = 8;
	public const byte LoseJob = 9;
	public const byte GameMessage = 10;
	public const byte TransferItem = 11;
	public const byte View = 12;
	public const byte Searching = 13;
	public const byte Shopping = 14;
	public const byte ShowTradeInventory = 15;
	public const byte ShowSearchedInventory = 16;
	public const byte SetEquipable = 17;
	public const byte SetWearable = 18;
	public const byte OtherConfirmed = 19;
	public const byte SelfFinalized = 20;
	public const byte OtherFinalized = 21;
	public const byte FinishTrade = 22;
	public const byte UpdateShopValue = 23;
	public const byte Fire = 24;
	public const byte EnterVehicle = 25;
	public const byte ExitVehicle = 26;
	public const byte VehicleState = 27;
	public const byte Owner = 28;
	public const byte UpdateHealth = 29;
	public const byte HandsUp = 30;
	public const byte ShowCrimes = 31;
	public const byte DestroyMenu = 32;
	public const byte ClearCrimes = 33;
	public const byte AddCrime = 34;
	public const byte SetAdmin = 35;
	public const byte Spawn = 36;
	public const byte Effect = 37;
	public const byte UpdateHard = 38;
	public const byte Jail = 39;
	public const byte ShowATMMenu = 40;
	public const byte UpdateBalance = 41;
	public const byte GlobalChatMessage = 42;
	public const byte LocalChatMessage = 43;
	public const byte Reload = 44;
	public const byte Timer = 45;
	public const byte StopTimer = 46;
	public const byte Repair = 47;
	public const byte SetSiren = 48;
	public const byte FailPassword = 49;
	public const byte ServerInfo = 50;
	public const byte JailScores = 51;
	public const byte Jump = 52;
	public const byte Stance = 53;
	public const byte EnterPlace = 54;
	public const byte ExitPlace = 55;
	public const byte SerializedItems = 56;
	public const byte SerializedWearables = 57;
	public const byte SerializedOffenses = 58;
	public const byte Timescale = 59;
	public const byte StartVote = 60;
	public const byte VoteUpdate = 61;
	public const byte StartMission = 62;
	public const byte EndMission = 63;
	public const byte CounterUpdate = 64;
	public const byte Reset = 65;
	public const byte Stat = 66;
	public const byte Murder = 67;
}
