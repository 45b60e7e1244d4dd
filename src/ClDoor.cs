using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Client side of a door; the state byte picks the bomb, beep, alarm and explosion effects.
/// </summary>
public class ClDoor : ClEntity {

    [SerializeField]
    ShDoor door;
    [SerializeField]
    MeshRenderer bomb;
    [SerializeField]
    AudioSource alarmSound, beepSound, bombSound;
    [SerializeField]
    ParticleSystem explosionParticles;

    /// <summary>
    /// The state byte follows the base activation data in the stream.
    /// </summary>
    public override void ClActivateEntity(NetworkReader reader) {
        base.ClActivateEntity(reader);
        ClSetDoor(reader.ReadByte(), false);
    }

    /// <summary>
    /// States: Locked ends the bomb and alarm, Bombing shows the bomb and beeps, Open sounds the
    /// alarm. The explosion effects play only when newAction is set, so joining clients do not
    /// replay them.
    /// </summary>
    public void ClSetDoor(byte doorState, bool newAction) {
        door.SetDoor(doorState);
        switch (door.doorState) {
            case DoorState.Locked:
                bomb.enabled = false;
                if (beepSound.isPlaying) {
                    beepSound.Stop();
                }
                if (alarmSound.isPlaying) {
                    alarmSound.Stop();
                }
                break;
            case DoorState.Bombing:
                bomb.enabled = true;
                if (!beepSound.isPlaying) {
                    beepSound.Play();
                }
                if (alarmSound.isPlaying) {
                    alarmSound.Stop();
                }
                break;
            case DoorState.Open:
                bomb.enabled = false;
                if (newAction) {
                    explosionParticles.Play();
                    bombSound.Play();
                }
                if (beepSound.isPlaying) {
                    beepSound.Stop();
                }
                if (!alarmSound.isPlaying) { 
                    alarmSound.Play();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Requires a Locked door and at least one bomb item held.
    /// </summary>
    public bool PlantBombTest() {
        return door.doorState == DoorState.Locked && (netMan.myPlayer.playerInventory.MyItemCount(entity.gameMan.bomb.index) > 0);
    }
    public void PlantBombAction() {
        netMan.SendToServer(Channel.Reliable, SvPacket.BombDoor, door.ID);
    }

}
