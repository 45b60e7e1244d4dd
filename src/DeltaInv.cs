/// <summary>
/// Byte codes for inventory changes between me, the other party and the trade; 0 is Null, the
/// zero-filled default.
/// </summary>
public static class DeltaInv {
	public const byte Null = 0;
	public const byte AddToMe = 1;
	public const byte RemoveFromMe = 2;
	public const byte AddToOther = 3;
	public const byte RemoveFromOther = 4;
	public const byte MeToOther = 5;
	public const byte OtherToMe = 6;
	public const byte MeToTrade = 7;
	public const byte TradeToMe = 8;
	public const byte OtherToTrade = 9;
	public const byte TradeToOther = 10;
	public const byte StealFromOther = 11;
}
