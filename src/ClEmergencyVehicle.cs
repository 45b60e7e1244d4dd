/*
 * Drives an emergency vehicle's siren effects on the client from a shared siren flag. The flag is
 * set from activation data or by SetSiren, and a coroutine started on enable checks it every
 * physics step to run the siren sound, police lights and spinning light rig. The siren tests and
 * actions only offer the switch to this client's driver and ask the server to change it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class ClEmergencyVehicle : ClVehicle
{
    #region Instance Variables
    [SerializeField] protected ShEmergencyVehicle emergencyVehicle;

    [SerializeField] Transform lightParent;
    [SerializeField] Light[] policeLights;

    [SerializeField] AudioSource sirenSound;

    #endregion
    #region Monobehaviours

    protected override void OnEnable()
    {
        base.OnEnable();
        StartCoroutine(SirenRunning());
    }

    #endregion

    public override void ClActivateEntity(NetworkReader reader)
    {
        base.ClActivateEntity(reader);
        // Read after the base vehicle fields, in the same order as the server's activation slots,
        // where the siren is in slot 9 after slots 6 to 8.
        emergencyVehicle.siren = reader.ReadBoolean();
    }

    public void SetSiren(bool setting)
    {
        emergencyVehicle.siren = setting;
    }

    IEnumerator SirenRunning()
    {
        while (true)
        {
            if (emergencyVehicle.siren && !vehicle.IsDead())
            {
                // Lights change only when the sound starts or stops, so the sound's playing state
                // stands for both.
                if (!sirenSound.isPlaying)
                {
                    sirenSound.Play();
                    foreach (Light light in policeLights)
                        light.enabled = true;
                }
                // Modulo comes first, so the rig turns 400 degrees per second; at Time.time 1.5 it
                // sits at 600 degrees. The wrap every 360 seconds lands on a whole number of turns
                // (144000 degrees), so the rig never jumps.
                lightParent.transform.localEulerAngles = new Vector3(0f, Time.time % 360f * 400f, 0f);
            }
            else if (sirenSound.isPlaying)
            {
                sirenSound.Stop();
                foreach (Light light in policeLights)
                    light.enabled = false;
            }

            yield return new WaitForFixedUpdate();
        }
    }

    #region Tests & Actions

    public bool SirenOnTest() { return emergencyVehicle.GetDriver() == netMan.myPlayer && !emergencyVehicle.siren; }

    public void SirenOnAction()
    {
        netMan.SendToServer(Channel.Reliable, SvPacket.SetSiren, true);
    }

    public bool SirenOffTest() { return emergencyVehicle.GetDriver() == netMan.myPlayer && emergencyVehicle.siren; }

    public void SirenOffAction()
    {
        netMan.SendToServer(Channel.Reliable, SvPacket.SetSiren, false);
    }

    #endregion
}
