/*
 * Server-side movable behavior: health changes, respawning and AI path following. Damage lowers
 * health, calls ShDie at zero and sends the new health to nearby clients and the owner. Collisions
 * and a sea-level check started at spawn feed into it. Respawn either despawns random spawns or
 * returns the entity to its original place, telling clients before doing it locally. MoveNavPath
 * and MoveWaypointPath pick the next target and hand it to the subclass's MoveTo.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Movable component for the server.
/// </summary>
public abstract class SvMovable : SvPhysical
{
    #region Instance Variables

    [SerializeField] protected ShMovable movable;
    [SerializeField] protected float AIAcceleration;

    public float respawnDelay;       // Time until unclaimed and inactive vehicles respawn

    [System.NonSerialized] public NavMeshPath navPath;
    [System.NonSerialized] public int cornerIndex;

    #endregion
    #region Initialization

    public override void Initialize()
    {
        navPath = new NavMeshPath();
        base.Initialize();
    }

    public IEnumerator CheckWaterDamage()
    {
        // First check comes 2 seconds after spawn, then every 2 seconds until death.
        yield return new WaitForSeconds(2f);

        while (!movable.IsDead())
        {
            if (movable.IsOutside() && movable.IsUnderSeaLevel())
                Damage(DamageIndex.Null, movable.maxStat * 0.1f, null, movable.colliders[0]);

            yield return new WaitForSeconds(2f);
        }
    }

    #endregion
    #region Virtual Functions

    public virtual void Damage(DamageIndex type, float amount, ShPlayer attacker, Collider collider)
    {
        // A wreck or body takes no more damage, so ShDie runs once.
        if (movable.IsDead())
            return;

        movable.health -= amount;

        // ShDie runs before the health broadcast, so clients receive the final zero.
        if (movable.health <= 0)
            movable.ShDie();

        SendToLocalAndSelf(Channel.Reliable, ClPacket.UpdateHealth, movable.ID, movable.health);
    }

    public void Heal(float amount)
    {
        movable.health = Mathf.Min(movable.health + amount, movable.maxStat);

        SendToLocalAndSelf(Channel.Reliable, ClPacket.UpdateHealth, movable.ID, movable.health);
    }

    public IEnumerator RespawnDelay()
    {
        // Checked once a second, so a respawn can come up to about a second late; it is skipped if
        // the entity comes back to life first.
        float respawnTime = Time.time + respawnDelay;

        while (movable.IsDead())
        {
            if (Time.time >= respawnTime)
            {
                Respawn();
                yield break;
            }
            yield return new WaitForSeconds(1f);
        }
    }

    private byte GetOriginalPlaceIndex()
    {
        // With no original place the index is 0, otherwise the sibling index of the place's
        // interior.
        byte index = originalPlace ? (byte)originalPlace.interior.GetSiblingIndex() : (byte)0;
        return index;
    }

    public virtual void Respawn()
    {
        if (randomSpawn)
        {
            // Randomly spawned entities are removed rather than put back.
            Despawn();
            return;
        }

        if (movable.IsDead())
        {
            // The packet goes out before the local call.
            SendToLocalAndSelf(Channel.Reliable, ClPacket.Spawn, movable.ID, originalPosition, originalRotation, GetOriginalPlaceIndex());
            movable.Spawn(originalPosition, originalRotation, originalPlace);
        }
        else
        {
            SendToLocalAndSelf(Channel.Reliable, ClPacket.Reset, movable.ID, originalPosition, originalRotation, GetOriginalPlaceIndex());
            movable.Reset(originalPosition, originalRotation, originalPlace);
        }
    }

    protected void OnCollisionEnter(Collision collision)
    {
        float dotImpact = Vector3.Dot(collision.relativeVelocity, collision.contacts[0].normal);
        if (dotImpact > movable.gameMan.collisionDamageMinimum)
        {
            dotImpact -= movable.gameMan.collisionDamageMinimum;

            ShMovable otherMovable;
            ShPlayer damager;
            float ratio;
            if (otherMovable = collision.collider.GetComponent<ShMovable>())
            {
                damager = otherMovable.Controller();
                // Heavier hitters do more damage, capped at four times. Example: minimum 5, impact
                // 15 leaves 10; a 3000 mass car hitting a 1000 mass one gives ratio 3, so damage
                // is 30 times collisionDamageScalar.
                ratio = Mathf.Min(otherMovable.positionRB.mass / movable.positionRB.mass, 4);
            }
            else
            {
                damager = null;
                ratio = 1;
            }

            // Walls and other non-movables count at ratio 1 with no damager.
            Damage(DamageIndex.Collision, ratio * movable.gameMan.collisionDamageScalar * dotImpact, damager, collision.contacts[0].thisCollider);
        }
    }

    protected override void ActivateParameters(ref object[] args)
    {
        // Subclasses allocate the larger array and fill their own slots first; this class fills
        // slot 5 with health.
        if (args == null) args = new object[6]; // Extended from ShPhysical
        args[5] = movable.health;
        base.ActivateParameters(ref args);
    }

    #endregion
    #region Support Functions

    public bool MoveNavPath()
    {
        // Returns false once every corner is used up, so the caller knows the path has ended.
        if (cornerIndex >= navPath.corners.Length)
            return false;

        Vector3 next = navPath.corners[cornerIndex];
        ShPlayer movingPlayer = movable.Controller();
        if (Vector3.Distance(movable.GetPosition(), next) > movingPlayer.svPlayer.waypoints.range)
        {
            // On the last corner nextNext repeats it, so the index never goes past the array.
            int nextNextIndex = Mathf.Min(cornerIndex + 1, navPath.corners.Length - 1);
            MoveTo(next, navPath.corners[nextNextIndex]);
        }
        else cornerIndex++;

        return true;
    }

    protected abstract void MoveTo(Vector3 next, Vector3 nextNext);

    /// <summary>
    /// Drives this vehicle from waypoint to waypoint.
    /// </summary>
    public void MoveWaypointPath()
    {
        SvPlayer svPlayer = movable.Controller().svPlayer;
        float distance = Vector3.Distance(movable.GetPosition(), svPlayer.nextWaypoint.t.position);

        // Within range it only advances to the next waypoint and gives no input that step.
        if (distance > svPlayer.waypoints.range)
            MoveTo(svPlayer.nextWaypoint.t.position, svPlayer.nextNextWaypoint.t.position);
        else
            svPlayer.GetNextWaypoint();
    }

    #endregion
}
