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
    /// State 2 starts the bomb countdown and state 0 deals explosion damage; every change is sent
    /// to nearby players.
    /// </summary>
    public void SvSetDoor(byte setting) {
        door.SetDoor(setting);        
        if (setting == 2) {
            StartCoroutine(BombDoor());
        }
        else if (setting == 0) {
            ExplosionDamage(15, 1000, null);
        }
        SendToLocalPlayers(Channel.Reliable, 6, door.ID, setting);
    }

    /// <summary>
    /// Doors always come back in state 1 when enabled.
    /// </summary>
    protected override void OnEnable() {
        base.OnEnable();
        if(door.doorState != 1) {
            SvSetDoor(1);
        }
    }

    /// <summary>
    /// After bombTimer seconds (5 by default) the door blows, then it relocks after 120 seconds.
    /// </summary>
    IEnumerator BombDoor() {
        yield return new WaitForSeconds(bombTimer);
        SvSetDoor(0);
        StartCoroutine(RelockDoor());
    }

    IEnumerator RelockDoor() {
        yield return new WaitForSeconds(15.0f * 8.0f);
        SvSetDoor(1);
    }
}
