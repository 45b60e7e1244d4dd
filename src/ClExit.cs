using UnityEngine;

public class ClExit : ClPortal
{
	public bool ExitPlaceTest()
	{
		// Exiting is not allowed in a vehicle or when the player is not inside any place.
		if ((bool)entity.gameMan.clNetMan.myPlayer.curVehicle || !netMan.myPlayer.currentPlace)
		{
			return false;
		}
		return true;
	}

	public void ExitPlaceAction()
	{
		netMan.SendToServer(Channel.Reliable, 60, entity.ID);
	}
}
