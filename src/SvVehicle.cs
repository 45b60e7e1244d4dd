/*
 * Server-side vehicle behavior: ownership and lock state, respawning and AI driving. Initialize
 * saves the starting lock state and sets a ray origin above the front of the car from its first
 * box collider. A loop started on enable respawns moved vehicles nobody controls, and flips cause
 * repeated damage. MoveTo turns a waypoint into throttle and steering input that ShVehicle.Move
 * then applies, slowing for obstacles found by IsBlocked and for sharp turns ahead.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Server specific movable component.
/// </summary>
public class SvVehicle : SvMovable
{
    [SerializeField] protected ShVehicle vehicle;
    public MeshFilter meshFilter;

    [NonSerialized] public byte initialState;

    [NonSerialized] protected Vector3 frontOffset;
    float brakeDistance = 25.0f;
    float turnAngle = 45.0f;
    float flipDamageTime;

    #region Initialization

    public override void Initialize()
    {
        // Captured before base setup, while state still holds its scene value; Reset returns
        // AI-owned cars to it.
        initialState = vehicle.state;

        base.Initialize();

        BoxCollider box = vehicle.colliders[0] as BoxCollider;
        frontOffset.x = 0;
        frontOffset.y = 2.5f;
        // colliders[0] must be a BoxCollider. The ray starts 2.5 up and at 49% of the box depth
        // ahead of its center, just inside the front face.
        frontOffset.z = box.center.z + box.size.z * 0.49f;

        // Headlight objects are removed from the server's copy.
        foreach (Light light in vehicle.clVehicle.lights)
            Destroy(light.gameObject);
    }

    void OnCollisionStay(Collision collision)
    {
        if (!vehicle.IsDead())
            if (vehicle.GetPositionT().up.y < 0.3f && Time.time > flipDamageTime)
            {
                Damage(DamageIndex.Null, 200, null, collision.contacts[0].thisCollider);
                flipDamageTime = Time.time + 3;
            }
    }

    #endregion

    protected override void OnEnable()
    {
        base.OnEnable();
        StartCoroutine(AbandonedVehicle());
    }

    /// <summary>
    /// Runs continuously and checks for when to respawn this vehicle.
    /// </summary>
    IEnumerator AbandonedVehicle()
    {
        while (true)
        {
            yield return new WaitForSeconds(3);

            // Every 3 seconds: a vehicle more than 1 unit from its start, in a sector no player
            // controls and not locked is respawned.
            if (Vector3.Distance(vehicle.GetPosition(), originalPosition) > 1.0f &&
                !sector.PlayerControlled() && vehicle.state != VehicleState.Locked)
            {
                Respawn();
            }
        }
    }

    protected override void ActivateParameters(ref object[] args)
    {
        if (args == null) args = new object[9]; // Extended from ShMovable
        // An owner ID of 0 means no owner.
        args[6] = vehicle.owner ? vehicle.owner.ID : (short)0;
        args[7] = vehicle.state;
        args[8] = vehicle.SerializeRiders();
        base.ActivateParameters(ref args);
    }

    public void SvSetOwner(ShPlayer newOwner)
    {
        vehicle.owner = newOwner;
        SendToLocalPlayers(Channel.Reliable, ClPacket.Owner, vehicle.ID, newOwner ? newOwner.ID : (short)0);
        // Owning implies locked and no owner implies unlocked, and both changes go to nearby
        // clients.
        if (newOwner) vehicle.state = VehicleState.Locked;
        else vehicle.state = VehicleState.Unlocked;

        SendToLocalPlayers(Channel.Reliable, ClPacket.VehicleState, vehicle.ID, vehicle.state);
    }

    bool IsBlocked(out RaycastHit raycastHit)
    {
        Transform rayTransform = vehicle.GetPositionT();
        // The ray follows the driver's facing, not the car body, and also hits marker colliders
        // such as intersections and junctions.
        if (Physics.Raycast(rayTransform.TransformPoint(frontOffset), vehicle.Controller().GetRotationT().forward, out raycastHit, brakeDistance, GameMan.physicalMask | GameMan.markerMask))
        {
            Intersection intersection;
            if (intersection = raycastHit.collider.GetComponent<Intersection>())
            {
                // A heading mostly along world Z uses the longitude light, otherwise the latitude
                // light; any color other than green stops the car.
                if (Mathf.Abs(Vector3.Dot(rayTransform.forward, Vector3.forward)) >= 0.5f)
                {
                    if (vehicle.gameMan.world.GetIntersectionColor(Direction.Longitude) != LightColor.Green)
                        return true;
                }
                else if (vehicle.gameMan.world.GetIntersectionColor(Direction.Latitude) != LightColor.Green)
                    return true;
            }
            else
            {
                Junction junction;
                if (junction = raycastHit.collider.GetComponent<Junction>())
                {
                    // A junction blocks only when the car faces within 60 degrees of the
                    // junction's own forward and the junction has traffic; any other hit blocks.
                    if (Vector3.Dot(rayTransform.forward, raycastHit.transform.forward) > 0.5f && junction.HasTraffic())
                        return true;
                }
                else return true;
            }
        }
        return false;
    }

    protected override void MoveTo(Vector3 next, Vector3 nextNext)
    {
        Vector3 heading = next - vehicle.GetPosition();

        ShPlayer player = vehicle.GetDriver();
        player.svPlayer.LookAt(heading);

        Vector3 forward = vehicle.GetPositionT().forward;
        Vector3 target = next - vehicle.GetPosition();

        float angle = Vector3.Angle(forward, target);

        Vector3 cross = Vector3.Cross(forward, target);
        float desiredVelocity;
        // Targets behind the car make it reverse at full speed limit with full lock, the steering
        // sign flipped for backing up.
        if (angle > 90)
        {
            desiredVelocity = -vehicle.GetSpeedLimit(player.svPlayer.AIMoveMode);
            if (cross.y < 0) angle = turnAngle;
            else angle = -turnAngle;
        }
        else
        {
            // cross.y is negative when the target lies to the left, giving a negative angle and
            // left steering.
            if (cross.y < 0)
                angle *= -1;
            angle = Mathf.Clamp(angle, -turnAngle, turnAngle);

            if (!vehicle.Controller().svPlayer.targetPlayer && IsBlocked(out RaycastHit raycastHit))
            {
                // Speed falls with the hit distance: at 15.5 it is (12.5 / 25) = half the limit,
                // and closer than 3 the target turns negative, so the car backs off.
                desiredVelocity = ((raycastHit.distance - 3) / brakeDistance) * vehicle.GetSpeedLimit(player.svPlayer.AIMoveMode);
            }
            else
            {
                if (heading.magnitude < brakeDistance)
                {
                    float nextAngle = Vector3.Angle(nextNext - next, vehicle.GetPositionT().forward) / 70f;
                    nextAngle = Mathf.Clamp(nextAngle, 0f, 0.95f);
                    // Slows for the turn at the next waypoint: 10 away with a 70 degree turn gives
                    // nextAngle 0.95 and 1 - (15 / 25 * 0.95) = 0.43 of the limit.
                    desiredVelocity = (1 - ((brakeDistance - heading.magnitude) / brakeDistance * nextAngle)) * vehicle.GetSpeedLimit(player.svPlayer.AIMoveMode);
                }
                else
                {
                    desiredVelocity = vehicle.GetSpeedLimit(player.svPlayer.AIMoveMode);
                }
            }
        }

        float currentVelocity = vehicle.GetPositionT().InverseTransformDirection(vehicle.positionRB.velocity).z;


        // Throttle is proportional to the speed gap and clamped, so large gaps give full throttle
        // or full braking.
        vehicle.input.y = Mathf.Clamp(AIAcceleration * (desiredVelocity - currentVelocity), -1, 1);

        // angle stays within plus or minus turnAngle, so steering input stays within -1 to 1.
        vehicle.input.x = angle / turnAngle;
    }
}
