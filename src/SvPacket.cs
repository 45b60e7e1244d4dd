#region Includes
using UnityEngine;
using UnityEngine.Networking;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Formatters.Binary;
using FragLabs.Audio.Codecs.Opus;
#endregion

/// <summary>
/// Message codes clients send to the server, one byte each; values must match on both sides.
/// </summary>
public static class SvPacket {
	public const byte Register = 0;
	public const byte Login = 1;
	public const byte SetWearable = 2;
	public const byte Fire = 3;
	public const byte TransferView = 4;
	public const byte TransferSearch = 5;
	public const byte TransferShop = 6;
	public const byte TransferTrade = 7;
	public const byte View = 8;
	public const byte Rob = 9;
	public const byte Collect = 10;
	public const byte StopInventory = 11;
	public const byte Drop = 12;
	public const byte TradeRequest = 13;
	public const byte FinalizeTrade = 14;
	public const byte ConfirmTrade = 15;
	public const byte GetItemValue = 16;
	public const byte CheckHit = 17;
	public const byte Reload = 18;
	public const byte ExitVehicle = 19;
	public const byte Drive = 20;
	public const byte Passenger = 21;
	public const byte SetVehicle = 22;
	public const byte BuyEntity = 23;
	public const byte GetEntityValue = 24;
	public const byte StealVehicle = 25;
	public const byte HandsUp = 26;
	public const byte ShowCrimes = 27;
	public const byte Search = 28;
	public const byte Shop = 29;
	public const byte GetJob = 30;
	public const byte QuitJob = 31;
	public const byte Restrain = 32;
	public const byte Unrestrain = 33;
	public const byte Free = 34;
	public const byte Ticket = 35;
	public const byte BombDoor = 36;
	public const byte UpdateInput = 37;
	public const byte UpdateMovable = 38;
	public const byte UpdateRotation = 39;
	public const byte Jump = 40;
	public const byte PlaceInCar = 41;
	public const byte RemoveFromCar = 42;
	public const byte PlaceInJail = 43;
	public const byte AccessATM = 44;
	public const byte Deposit = 45;
	public const byte Withdraw = 46;
	public const byte LocalMessage = 47;
	public const byte GlobalMessage = 48;
	public const byte Repair = 49;
	public const byte Process = 50;
	public const byte SetSiren = 51;
	public const byte TrySetEquipable = 52;
	public const byte KickPlayer = 53;
	public const byte BanPlayer = 54;
	public const byte Consume = 55;
	public const byte DrugTest = 56;
	public const byte Suicide = 57;
	public const byte Stance = 58;
	public const byte EnterPlace = 59;
	public const byte ExitPlace = 60;
	public const byte VoiceChat = 61;
	public const byte Timescale = 62;
	public const byte StartVote = 63;
	public const byte VoteYes = 64;
}
