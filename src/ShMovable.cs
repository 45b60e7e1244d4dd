using System.Collections;
using UnityEngine;

/// <summary>
/// Common interface for all player-controlled entities.
/// </summary>
public abstract class ShMovable : ShPhysical
{
    #region Instance Variables

    [SerializeField] public float maxStat; // Starting health

    [System.NonSerialized] public float health;

    public ClMovable clMovable;
    public SvMovable svMovable;

    /// <summary>This entity's input direction.</summary>
    [System.NonSerialized] public Vector2 input;

    /// <summary>-1 = backwards, 0 = stop, 1 = forwards.</summary>
    [System.NonSerialized] public sbyte forwardInput;

    /// <summary>-1 = left,      0 = none, 1 = right.</summary>
    [System.NonSerialized] public sbyte sidewaysInput;

    /// <summary>0 = normal, 1 = slow, 2 = fast.</summary>
    [System.NonSerialized] public byte mode;

    [System.NonSerialized] public sbyte lastForwardInput;   // Previous frame's forwardInput
    [System.NonSerialized] public sbyte lastSidewaysInput;  // Previous frame's sidewaysInput
    [System.NonSerialized] public byte lastMode;            // Previous frame's mode

    [System.NonSerialized] public float slowInput = 0.5f;   // Input control slowness factor
    [System.NonSerialized] public float fastInput = 1.25f;  // Input control fastness factor

    public float maxSpeed; // Local space speed limit.

    #endregion
    #region Abstract Functions

    /// <summary>
    /// Update this entity's movement based off controller input.
    /// May only be called when player control is valid, including on the client and server if it is a player object.
    /// </summary>
    protected abstract void Move();

    public abstract float GetSpeedLimit(byte mode);

    public abstract ShMovable ActiveMovable();

    public abstract ShMovable Controlled();

    #endregion
    #region Virtual Functions

    public void StopInputs()
    {
        input = Vector2.zero;
    }

    public bool IsDead()
    {
        return health <= 0;
    }

    public void SetPlayerInput()
    {
        input = new Vector2(sidewaysInput, forwardInput);
    }

    /// <summary>
    /// Stop this entity's movement.
    /// Called when corpses are despawned.
    /// </summary>
    public virtual void ResetInputs()
    {
        // Clears both the current and the previous-frame values so no stale input carries into the
        // next spawn.
        input = Vector2.zero;
        forwardInput = sidewaysInput = lastForwardInput = lastSidewaysInput = 0;
        mode = lastMode = MoveMode.Normal;
    }

    /// <summary>
    /// Restore this object's stats.
    /// </summary>
    public virtual void RestoreStats()
    {
        // On the client health goes through ClUpdateHealth so smoke and fire effects follow the
        // restored value.
        if (gameMan.isClient) clMovable.ClUpdateHealth(maxStat, true);
        else health = maxStat;
    }

    public override void CleanUp()
    {
        base.CleanUp();
        ResetInputs();
    }
    #endregion
    #region Movement Control Functions

    public override void Reset(Vector3 position, Quaternion rotation, ShPlace place)
    {
        // A dead entity needs a full Spawn, which restores stats and restarts the movement
        // coroutine; Reset only moves it.
        if (IsDead()) Spawn(position, rotation, place);
        else base.Reset(position, rotation, place);
    }

    public override void Spawn(Vector3 position, Quaternion rotation, ShPlace place)
    {
        // Stats must be restored before the coroutines start, because MoveCoroutine and
        // CheckWaterDamage exit at once while health is zero or below.
        RestoreStats();
        base.Spawn(position, rotation, place);
        StartCoroutine(MoveCoroutine());
        if (gameMan.isServer)
            StartCoroutine(svMovable.CheckWaterDamage());
    }

    public virtual void ShDie()
    {
        // Health is forced to zero so IsDead stops MoveCoroutine and CheckWaterDamage, and keeps
        // RespawnDelay waiting.
        health = 0;
        CleanUp();
        if (gameMan.isServer)
            StartCoroutine(svMovable.RespawnDelay());
    }

    public bool IsOutside()
    {
        // Only the outdoor space can flood, so water damage is limited to entities parented to it.
        return GetParent() == gameMan.spaces[0]; // 0 is Outside
    }

    public bool IsUnderSeaLevel()
    {
        return GetPosition().y < -5;
    }

    #endregion
    #region Movement Coroutines

    /// <summary>
    /// Move this physical object endlessly until it dies.
    /// </summary>
    protected IEnumerator MoveCoroutine()
    {
        // The wait comes before Move, so each physics step runs Move at most once and the loop
        // ends on the first step after death.
        while (!IsDead())
        {
            yield return new WaitForFixedUpdate();
            Move();
        }
    }

    public bool HasInputMovement()
    {
        // Only forward input above half counts as movement; reversing and light throttle do not.
        if (IsDead()) return false;
        else return input.y > 0.5f;
    }

    #endregion
}
