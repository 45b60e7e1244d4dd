/*
 * Shared vehicle state and driving model used by the client and server parts. Initialize sizes the
 * rider array to the seats and derives per-wheel engine and brake torque from the rigidbody mass.
 * Move runs in the movable's fixed-step loop, turning the driver's input into torque and steering
 * on the wheel colliders. Death, cleanup and reset apply the parking brake, eject riders and
 * restore ownership and lock state on the server. Riders travel over the network as a block of
 * fixed-size player IDs.
 */
using System;
using UnityEngine;

public class ShVehicle : ShMovable
{
    public ClVehicle clVehicle;
    public SvVehicle svVehicle;

    /// <summary>Player with authority to drive this vehicle.</summary>
    [NonSerialized] public ShPlayer owner;

    /// <summary>A VehicleState: unlocked, locked or for sale.</summary>
    public byte state;

    /// <summary>
    /// Indexed like seats; an empty seat is null.
    /// </summary>
    [NonSerialized] public ShPlayer[] riders; // The rider objects.
    public Transform[] seats;      // The rider target seats.

    [SerializeField] public WheelCollider[] wheels;
    [SerializeField] public Transform[] wheelsModels;

    [NonSerialized] public float steeringAngle;   // The current steering angle

    [SerializeField] float maxSteeringAngle = 45.0f;
    [SerializeField] float minSteeringAngle = 20.0f;

    [SerializeField] float engineFactor = 1;
    [SerializeField] float brakeFactor = 1;
    float engineStrength, brakeStrength;

    #region Initialization and Reset

    public override void ResetInputs()
    {
        base.ResetInputs();
        // Only the first two wheels steer, here and in Move.
        wheels[0].steerAngle = wheels[1].steerAngle = 0;
    }

    public override void Initialize()
    {
        // Allocated before base.Initialize so riders already exists during the rest of setup.
        riders = new ShPlayer[seats.Length];
        base.Initialize();

        // Torque is per wheel: engineFactor 1, mass 1200 and 4 wheels give 300 motor torque per
        // wheel.
        engineStrength = engineFactor * positionRB.mass / wheels.Length;
        brakeStrength = brakeFactor * positionRB.mass / wheels.Length;
        // Needs brakeStrength, so it must follow the two lines above.
        ParkingBrake(true);
    }

    /// <summary>Restores a wreck; its movement loop ended at its death, so it starts again.</summary>
    public void Repair()
    {
        RestoreStats();
        StartCoroutine(MoveCoroutine());
    }

    public void RemoveOwnership()
    {
        svVehicle.SvSetOwner(null);
    }

    public void SetMotorBrake(float motor, float brake)
    {
        foreach (WheelCollider wheel in wheels)
        {
            wheel.motorTorque = motor;
            wheel.brakeTorque = brake;
        }
    }

    public void ParkingBrake(bool setting)
    {
        // Parking brake is a tenth of full brake torque, with the motor cut.
        SetMotorBrake(0, setting ? brakeStrength * 0.1f : 0);
    }
    #endregion
    #region Abstract Functions

    public override ShMovable ActiveMovable()
    {
        return this;
    }

    public override ShMovable Controlled()
    {
        return this;
    }
    public override float GetSpeedLimit(byte mode)
    {
        float speedLimit = maxSpeed;
        if (mode == MoveMode.Slow) speedLimit *= slowInput;
        else if (mode == MoveMode.Fast) speedLimit *= fastInput;

        return speedLimit;
    }

    #endregion
    #region Movement Control Functions

    protected override void Move()
    {
        ShPlayer driver = GetDriver();
        // Moves only with a driver who passes IsPhysicalPlayer; other drivers keep the input
        // already set, such as by the server AI.
        if (!driver || !driver.IsPhysicalPlayer())
            return;

        if (driver.IsRealPlayer())
            SetPlayerInput();

        float localSpeed = mainT.InverseTransformDirection(positionRB.velocity).z;
        float speed = Mathf.Abs(localSpeed);
        float useInput;
        float speedLimit;
        // In reverse the limit is negative and half maxSpeed, so localSpeed / speedLimit stays
        // positive while backing up.
        if (input.y < 0) // Moving backwards
        {
            useInput = -input.y;
            speedLimit = -0.5f * maxSpeed; // Backwards is slower
        }
        else
        {
            useInput = input.y;
            speedLimit = maxSpeed;
        }
        // Mode scales whichever limit was chosen, forward or reverse.
        if (mode == MoveMode.Slow) speedLimit *= slowInput;
        else if (mode == MoveMode.Fast) speedLimit *= fastInput;

        if (useInput > 0.05f)
        {
            // Pushing against the current direction brakes instead of driving, scaled by how hard
            // the stick is pushed.
            if (speed > 0.1f && Mathf.Sign(localSpeed) != Mathf.Sign(input.y))
                SetMotorBrake(0, useInput * brakeStrength);
            else
                SetMotorBrake(input.y * engineStrength * (1 - (localSpeed / speedLimit)), 0);
        }
        else
        {
            // With no throttle the car coasts with a brake that grows with the square of speed: at
            // half the limit it is 0.6 * 0.25 = 0.15 of full brake.
            SetMotorBrake(0, 0.6f * brakeStrength * Mathf.Pow(localSpeed / speedLimit, 2));
        }

        // Lerp clamps its factor to 0 to 1, so steering goes from 45 degrees at rest to 20 at the
        // limit and above. Drive torque above falls linearly to zero at the limit: at 10 of 20 it
        // is half.
        steeringAngle = Mathf.Lerp(maxSteeringAngle, minSteeringAngle, localSpeed / speedLimit) * input.x;
        wheels[1].steerAngle = wheels[0].steerAngle = steeringAngle;
    }
    #endregion
    #region Passenger Control Functions

    public bool EmptyPassenger(out byte seatID)
    {
        // Starts at 1, so seat 0 is never handed out to passengers.
        for (byte i = 1; i < seats.Length; i++)
        {
            if (!riders[i])
            {
                seatID = i;
                return true;
            }
        }
        seatID = 0;
        return false;
    }
    #endregion
    public override void ShDie()
    {
        base.ShDie();
        ParkingBrake(true);
    }

    /// <summary>
    /// Causes riders to exit vehicle on death.
    /// Does not get called if vehicle despawns, because people there should've been deleted already.
    /// </summary>
    public override void CleanUp()
    {
        base.CleanUp();

        // Only the server ejects riders; AI riders also get their AI reset.
        if (gameMan.isServer)
        {
            for (int i = 0; i < riders.Length; i++)
            {
                ShPlayer player = riders[i];
                if (player)
                {
                    player.svPlayer.SvExitVehicle();
                    if (player.svPlayer.IsServerside())
                        player.svPlayer.ResetAI();
                }
            }
        }
    }

    public override void Reset(Vector3 position, Quaternion rotation, ShPlace place)
    {
        base.Reset(position, rotation, place);

        if (gameMan.isServer)
        {
            // A real player owner keeps the vehicle and it is locked; AI ownership is dropped and
            // the vehicle returns to the state captured at server setup.
            if (owner && !owner.svPlayer.IsServerside())
                state = VehicleState.Locked;
            else
            {
                owner = null;
                state = svVehicle.initialState;
            }

            svVehicle.SendToLocalPlayers(Channel.Reliable, ClPacket.VehicleState, ID, state);
        }
    }

    /// <summary>
    /// Gets the player driving this vehicle.
    /// </summary>
    public ShPlayer GetDriver()
    {
        return riders[Seat.Driver];
    }

    public override ShPlayer Controller()
    {
        return GetDriver();
    }

    public void DeserializeRiders(byte[] array)
    {
        // The array must hold Sizes.IDSize bytes per rider, or ConstrainedCopy throws.
        if (array == null) return;

        byte[] data = new byte[Sizes.IDSize];
        for (int i = 0; i < riders.Length; i++)
        {
            // Each slot is converted through NetMan.NetworkOrder before being read as a short ID.
            Array.ConstrainedCopy(array, i * Sizes.IDSize, data, 0, Sizes.IDSize);
            riders[i] = clVehicle.netMan.FindByID<ShPlayer>(BitConverter.ToInt16(NetMan.NetworkOrder(data), 0));
        }
    }

    public byte[] SerializeRiders()
    {
        byte[] array = new byte[riders.Length * Sizes.IDSize];
        int index = 0;
        for (int i = 0; i < riders.Length; i++)
        {
            ShPlayer rider = riders[i];
            // An empty seat is written as ID 0.
            short riderID = rider ? rider.ID : (short)0;
            NetMan.NetworkOrder(BitConverter.GetBytes(riderID)).CopyTo(array, index);
            index += Sizes.IDSize;
        }
        return array;
    }
}
