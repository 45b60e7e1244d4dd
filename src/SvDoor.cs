using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

public class SvDoor : SvEntity {

    [SerializeField]
    ShDoor door;
    public float bombTimer = 5.0f;

    /// <summary>
    /// The door state goes in slot 2 of the activation arguments; a new array of three is made when
    /// none is given.
    /// </summary>
    protected override void ActivateParameters(ref object[] args) {
        if(args == null)
        {
            args = new object[3];
        }
        args[2] = door.doorState;
        base.ActivateParameters(ref args);
    }



    /// <summary>
    /// Bombing starts the bomb countdown and Open deals explosion damage; every change is sent
    /// to nearby players.
    /// </summary>
    public void SvSetDoor(byte setting) {
        door.SetDoor(setting);        
        if (setting == DoorState.Bombing) {
            StartCoroutine(BombDoor());
        }
        else if (setting == DoorState.Open) {
            ExplosionDamage(15, 1000, null);
        }
        SendToLocalPlayers(Channel.Reliable, ClPacket.SetDoor, door.ID, setting);
    }

    /// <summary>
    /// Doors always come back Locked when enabled.
    /// </summary>
    protected override void OnEnable() {
        base.OnEnable();
        if(door.doorState != DoorState.Locked) {
            SvSetDoor(DoorState.Locked);
        }
    }

    /// <summary>
    /// After bombTimer seconds (5 by default) the door blows, then it relocks after 120 seconds.
    /// </summary>
    IEnumerator BombDoor() {
        yield return new WaitForSeconds(bombTimer);
        SvSetDoor(DoorState.Open);
        StartCoroutine(RelockDoor());
    }

    IEnumerator RelockDoor() {
        yield return new WaitForSeconds(15.0f * 8.0f);
        SvSetDoor(DoorState.Locked);
    }
}
