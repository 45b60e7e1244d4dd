/*
 * Client-side exit: the test blocks leaving while the local player rides a vehicle or is in no
 * place, and the action asks the server to exit.
 */
using UnityEngine;

public class ClExit : ClPortal
{
	public bool ExitPlaceTest()
	{
		if (entity.gameMan.clNetMan.myPlayer.curVehicle || !netMan.myPlayer.currentPlace)
		{
			return false;
		}
		return true;
	}

	public void ExitPlaceAction()
	{
		netMan.SendToServer(Channel.Reliable, SvPacket.ExitPlace, entity.ID);
	}
}
