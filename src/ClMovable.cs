/*
 * Client-side input and health handling for movable entities. Each UpdateInputs call maps held
 * keys to forward, sideways and speed-mode values, and sends them to the server only when one of
 * them differs from the last values sent. Health from the server either sets the value or triggers
 * death. Enabling the object also starts the subclass's MoveEffects coroutine on top of the base
 * behaviour.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.Networking;

public abstract class ClMovable : ClPhysical
{
  [SerializeField]
  protected ShMovable movable;

  public void UpdateInputs()
  {
    // Forward wins when Forward and Backward are both held; Right wins over Left and Slow over
    // Fast in the same way.
    if (movable.gameMan.GetKeyDown(Key.Forward))
    {
      movable.forwardInput = 1;
    }
    else if (movable.gameMan.GetKeyDown(Key.Backward))
    {
      movable.forwardInput = -1;
    }
    else
    {
      movable.forwardInput = 0;
    }
    if (movable.gameMan.GetKeyDown(Key.Right))
    {
      movable.sidewaysInput = 1;
    }
    else if (movable.gameMan.GetKeyDown(Key.Left))
    {
      movable.sidewaysInput = -1;
    }
    else
    {
      movable.sidewaysInput = 0;
    }
    if (movable.gameMan.GetKeyDown(Key.Slow))
    {
      movable.mode = MoveMode.Slow;
    }
    else if (movable.gameMan.GetKeyDown(Key.Fast))
    {
      movable.mode = MoveMode.Fast;
    }
    else
    {
      movable.mode = MoveMode.Normal;
    }
    // Comparing against the last sent values keeps the reliable channel from carrying a packet
    // every frame.
    if (movable.forwardInput != movable.lastForwardInput || movable.sidewaysInput != movable.lastSidewaysInput || movable.mode != movable.lastMode)
    {
      netMan.SendToServer(Channel.Reliable, SvPacket.UpdateInput, movable.forwardInput, movable.sidewaysInput, movable.mode);
      movable.lastForwardInput = movable.forwardInput;
      movable.lastSidewaysInput = movable.sidewaysInput;
      movable.lastMode = movable.mode;
    }
  }

  public virtual void ClUpdateHealth(float newHealth, bool activate)
  {
    // During activation death runs even if the entity already counts as dead; on later updates it
    // runs only once.
    if (newHealth <= 0 && (activate || !movable.IsDead()))
    {
      movable.ShDie();
    }
    else
    {
      movable.health = newHealth;
    }
  }

  public override void ClActivateEntity(NetworkReader reader)
  {
    base.ClActivateEntity(reader);
    ClUpdateHealth(reader.ReadSingle(), true);
  }

  protected override void OnEnable()
  {
    base.OnEnable();
    StartCoroutine(MoveEffects());
  }
  public abstract IEnumerator MoveEffects();
  public abstract void PlayHitEffect(RaycastHit hit);
}
