/*
 * Client-side vehicle effects and player actions. Initialize sets the skid threshold from mass per
 * wheel and creates smoke and fire under the engine, which ClUpdateHealth then switches by health.
 * Activation data gives owner, lock state and riders. The Test methods decide which interactions
 * this client's player is offered, and most Actions only send a request to the server; lock and
 * unlock also change the state locally first. Each physics step FixedUpdate moves the wheel models
 * to their colliders, and MoveEffects runs engine pitch, skid volume and headlights while someone
 * drives a live vehicle.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Movable component for the client.
/// </summary>
public class ClVehicle : ClMovable
{
    #region Instance Variables

    [SerializeField] protected ShVehicle vehicle;
    [SerializeField] Transform engineTransform;
    [SerializeField] GameObject smokePrefab, firePrefab;

    [System.NonSerialized] public GameObject smokeObject, fireObject;
    public Light[] lights;

    [SerializeField] public AudioSource engineSound, skidSound;
    [SerializeField] int gears;
    [SerializeField] float gearRatio;
    /// <summary>
    /// slipScalar turns slip force above the threshold into skid volume: at 5000 over, volume is
    /// 0.5.
    /// </summary>
    float slipThreshold, slipScalar = 0.0001f;

    bool running;

    #endregion
    #region Initialization

    public override void Initialize()
    {
        // Threshold is 20 per unit of mass per wheel: a 1500 mass car on 4 wheels gets 7500.
        slipThreshold = 20 * vehicle.positionRB.mass / vehicle.wheels.Length;
        smokeObject = Instantiate(smokePrefab, engineTransform, false);
        fireObject = Instantiate(firePrefab, engineTransform, false);
        base.Initialize();
    }

    public void ClVehicleState(byte state)
    {
        vehicle.state = state;
    }

    #endregion
    #region Tests & Actions

    public bool DriveTest()
    {
        // Driving needs an unlocked car or ownership, plus a free, uncuffed player who is in no
        // vehicle, a live vehicle and an empty driver seat.
        return (vehicle.state == VehicleState.Unlocked || vehicle.owner == netMan.myPlayer) &&
            !netMan.myPlayer.IsHandcuffed() && !vehicle.IsDead() && !netMan.myPlayer.curVehicle && !vehicle.GetDriver();
    }

    public void DriveAction()
    {
        netMan.SendToServer(Channel.Reliable, SvPacket.Drive, vehicle.ID);
    }

    public bool PassengerTest()
    {
        // Passengers can board past a locked door only as owner; EmptyPassenger never offers seat
        // 0, so a free driver seat alone does not pass.
        if (vehicle.state == VehicleState.Unlocked || vehicle.owner == netMan.myPlayer)
            if (!netMan.myPlayer.IsRestrained() && !vehicle.IsDead() && !netMan.myPlayer.curVehicle)
                if (vehicle.EmptyPassenger(out byte seatID))
                    return true;
        return false;
    }

    public void PassengerAction()
    {
        netMan.SendToServer(Channel.Reliable, SvPacket.Passenger, entity.ID);
    }

    public bool GetOutTest()
    {
        return netMan.myPlayer.curVehicle && !netMan.myPlayer.IsRestrained() && netMan.myPlayer.curVehicle == vehicle;
    }

    public void GetOutAction()
    {
        netMan.SendToServer(Channel.Reliable, SvPacket.ExitVehicle);
    }

    public bool LockTest()
    {
        return vehicle.state == VehicleState.Unlocked && netMan.myPlayer == vehicle.owner;
    }

    public bool UnlockTest()
    {
        return vehicle.state == VehicleState.Locked && netMan.myPlayer == vehicle.owner;
    }

    public void LockAction()
    {
        // State changes locally before the request, so LockTest and UnlockTest flip at once on
        // this client.
        vehicle.state = VehicleState.Locked;
        netMan.SendToServer(Channel.Reliable, SvPacket.SetVehicle, entity.ID, vehicle.state);
    }

    public void UnlockAction()
    {
        vehicle.state = VehicleState.Unlocked;
        netMan.SendToServer(Channel.Reliable, SvPacket.SetVehicle, entity.ID, vehicle.state);
    }

    public bool BuyTest()
    {
        return vehicle.state == VehicleState.ForSale;
    }

    public bool StealTest()
    {
        // Stealing needs a vehicle that is not unlocked, someone else's ownership, no driver, free
        // hands and at least one lockpick.
        return vehicle.state != VehicleState.Unlocked && netMan.myPlayer != vehicle.owner && !vehicle.GetDriver() &&
            !netMan.myPlayer.IsHandcuffed() && netMan.myPlayer.playerInventory.MyItemCount(vehicle.gameMan.lockpick.index) > 0;
    }

    public void StealAction()
    {
        netMan.SendToServer(Channel.Reliable, SvPacket.StealVehicle, entity.ID);
    }

    public bool RepairTest()
    {
        return vehicle.IsDead() && netMan.myPlayer.playerInventory.MyItemCount(vehicle.gameMan.toolkit.index) > 0;
    }

    public void RepairAction()
    {
        netMan.SendToServer(Channel.Reliable, SvPacket.Repair, entity.ID);
    }

    public bool PlayerControlled()
    {
        return vehicle.GetDriver() == netMan.myPlayer;
    }

    #endregion
    #region Monobehaviours

    protected void FixedUpdate()
    {
        // wheels and wheelsModels are paired by index, so wheelsModels must be at least as long as
        // wheels.
        for (int i = 0; i < vehicle.wheels.Length; i++)
        {
            vehicle.wheels[i].GetWorldPose(out Vector3 position, out Quaternion rotation);
            vehicle.wheelsModels[i].position = position;
            vehicle.wheelsModels[i].rotation = rotation;
        }
    }

    #endregion
    public override void ClActivateEntity(NetworkReader reader)
    {
        base.ClActivateEntity(reader);
        // Reads follow the server's slots 6 to 8: owner ID, state, then the rider block.
        vehicle.owner = netMan.FindByID<ShPlayer>(reader.ReadInt16());
        vehicle.state = reader.ReadByte();
        vehicle.DeserializeRiders(reader.ReadBytesAndSize());
    }

    public override void ClUpdateHealth(float newHealth, bool activate)
    {
        base.ClUpdateHealth(newHealth, activate);

        if (!movable.IsDead())
        {
            // Smoke shows below half of maxStat; with maxStat 100, health 40 shows it and 60 hides
            // it. Fire is shown only once the vehicle is dead.
            if (newHealth < movable.maxStat * 0.5f && !smokeObject.activeSelf)
                smokeObject.SetActive(true);
            else if (newHealth >= movable.maxStat * 0.5f && smokeObject.activeSelf)
                smokeObject.SetActive(false);
            fireObject.SetActive(false);
        }
        else
        {
            smokeObject.SetActive(false);
            fireObject.SetActive(true);
        }
    }

    public override IEnumerator MoveEffects()
    {
        // RPM is kept across frames and reset to zero each time the engine starts.
        float targetRPM = 0, currentRPM = 0;
        while (true)
        {
            if (!vehicle.IsDead() && vehicle.GetDriver())
            {
                if (!running)
                {
                    running = true;
                    targetRPM = 0;
                    currentRPM = 0;
                    engineSound.Play();
                    skidSound.Play();
                }
                float relativeSpeed = Mathf.Abs(vehicle.GetPositionT().InverseTransformDirection(vehicle.positionRB.velocity).z) / vehicle.maxSpeed;
                // Speed is split into gear bands and RPM climbs within each band: with 5 gears at
                // 0.3 of maxSpeed, gear is ceil(1.5) = 2 and targetRPM = gearRatio * 0.3 / 0.4 =
                // 0.75 gearRatio. Standing still still counts as gear 1, giving 0.
                float nearestGear = Mathf.Max(1, Mathf.Ceil(relativeSpeed * gears));
                targetRPM = gearRatio * (relativeSpeed / (nearestGear / gears));

                float totalForce = 0;
                foreach (WheelCollider wheelCollider in vehicle.wheels)
                    if (wheelCollider.GetGroundHit(out WheelHit hit))
                        totalForce += (Mathf.Abs(hit.forwardSlip) + Mathf.Abs(hit.sidewaysSlip)) * hit.force;

                // Slip force is averaged over all wheels, including wheels not touching the
                // ground.
                totalForce /= vehicle.wheels.Length;

                if (totalForce > slipThreshold)
                {
                    skidSound.mute = false;
                    // Volume grows linearly above the threshold and has no upper clamp here.
                    skidSound.volume = slipScalar * (totalForce - slipThreshold);
                }
                else skidSound.mute = true;

                // RPM closes a deltaTime share of the gap each frame, so it eases toward the
                // target. Volume reaches 1 at gearRatio, and pitch uses the raw RPM.
                currentRPM += (targetRPM - currentRPM) * Time.deltaTime;
                engineSound.volume = currentRPM / gearRatio;
                engineSound.pitch = currentRPM;

                // lights[0] stands for the whole set: lights on in daytime or off at night are all
                // flipped, so headlights follow the time of day.
                if (vehicle.gameMan.world.dayTime == lights[0].enabled)
                    foreach (Light light in lights)
                        light.enabled = !light.enabled;
            }
            else if (running)
            {
                // Runs once when the driver leaves or the vehicle dies, shutting lights and
                // sounds.
                running = false;
                foreach (Light light in lights)
                    light.enabled = false;

                engineSound.Stop();
                skidSound.Stop();
            }

            yield return null;
        }
    }

    public override void PlayHitEffect(RaycastHit hit)
    {
        vehicle.gameMan.sparksBuffer.Execute(hit);
    }
}
