/*
 * Base for items that are used. Use sets the next usable time and runs HitCheck, then HitComplete,
 * once per burst slot; currentBurst tells subclasses which slot is firing.
 */
using UnityEngine;

public abstract class ShUsable : ShEquipable
{
  public float range = 128f;
  public byte burstSize = 1;
  [System.NonSerialized]
  public byte currentBurst = 0;
  [SerializeField]
  protected float useDelay;

  [SerializeField]
  protected bool automatic;

  public ShItem ammoItem;

  protected float nextUsableTime = 0;

  [SerializeField]
  protected AudioSource useSound;

  public virtual void Use()
  {
    nextUsableTime = Time.time + useDelay;
    currentBurst = 0;
    while (currentBurst < burstSize)
    {
      RaycastHit hit;
      if (HitCheck(out hit))
      {
        HitComplete(hit);
      }
      currentBurst++;
    }
    if (gameMan.isClient)
    {
      useSound.Play();
      player.clPlayer.animator.SetTrigger("fire");
    }
  }

  public virtual bool CanUse()
  {
    // No use while the delay runs, while switching, while moving fast, or in a stance that is not
    // functional.
    if (Time.time <= nextUsableTime || player.switching || player.mode == MoveMode.Fast || !player.stance.functional)
    {
      return false;
    }
    if (automatic)
    {
      return true;
    }
    // Non-automatic items need a fresh Fire1 press, which is checked only for the local player;
    // the server and remote copies pass.
    return (gameMan.isServer || !(player.clPlayer.isMain) || gameMan.GetKeyDown(Key.Fire1, false));
  }
  
  public abstract bool HitCheck(out RaycastHit hit);

  public abstract void HitComplete(RaycastHit hit);

  public virtual string GetAmmoString()
  {
    if (ammoItem)
    {
      return player.playerInventory.AmmoCount(this).ToString();
    }
    return string.Empty;
  }

  protected void RemoveAmmo(bool dispatch)
  {
    // Takes exactly one ammo item from the inventory.
    player.playerInventory.TransferItem(DeltaInv.RemoveFromMe, ammoItem.index, 1, dispatch);
  }

  public virtual void UpdateStats(int delta)
  {
    if (player.IsClientMain())
    {
      gameMan.UI.HUD.UpdateHUDAmmo();
    }
  }
}
