/*
 * Client-side enterable place: entry is refused while riding a vehicle or already inside this
 * place, otherwise a reliable EnterPlace request carries the place ID.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ClPlace : ClPortal
{
	[SerializeField]
	protected ShPlace place;

	public bool EnterPlaceTest()
	{
		if (entity.gameMan.clNetMan.myPlayer.curVehicle || netMan.myPlayer.currentPlace == entity)
		{
			return false;
		}
		return true;
	}

	public void EnterPlaceAction()
	{
		netMan.SendToServer(Channel.Reliable, SvPacket.EnterPlace, place.ID);
	}

	public override void ClEntityData(NetworkReader reader)
	{
		base.ClEntityData(reader);
		// Runs after the base has read the portal scale, then reads one byte and uses it as an
		// index into gameMan.spaces.
		place.interior = place.gameMan.spaces[reader.ReadByte()];
	}
}
