/*
 * Shared gun logic that runs on both server and clients. Each Use spends ammo and fires burstSize
 * rays. Their spread comes from a precomputed random table indexed by remaining clip and burst
 * slot. Recoil then widens the spread and tilts the view, and FixedUpdate decays it back to 1.
 * Reloading is a coroutine that blocks firing for twice the player's switch time and then fills
 * the clip from inventory.
 */
using System.Collections;

using UnityEngine;

public class ShGun : ShWeapon
{
  [SerializeField]
  protected float accuracy;
  [SerializeField]
  protected float recoil;

  public int clipSize = 0;
  [System.NonSerialized]
  public int currentClip = 0;

  [System.NonSerialized]
  public bool reloading = false;

  [SerializeField]
  protected AudioSource clickSound;
  [SerializeField]
  protected AudioSource reloadSound;
  [SerializeField]
  protected ParticleSystem flashParticles;

  [System.NonSerialized]
  public float recoilFactor = 1;

  public override void InitializeOnPlayer(ShPlayer player)
  {
    base.InitializeOnPlayer(player);
    if (gameMan.isServer || player.IsClientMain())
    {
      // The server and the local player start with as much ammo as the inventory holds, up to
      // clipSize; other clients assume a full clip.
      currentClip = Mathf.Min(clipSize, player.inventory.MyItemCount(ammoItem.index));
    }
    else
    {
      currentClip = clipSize;
    }
  }

  public override string GetAmmoString()
  {
    // Shows clip/reserve: 7 rounds in the clip and 30 ammo in total give 7/23.
    return currentClip.ToString() + "/" + (player.playerInventory.AmmoCount(this) - currentClip).ToString();
  }

  protected Vector3 ShootVector()
  {
    // Each round and burst slot reads its own entry: clip 10, burstSize 1 and currentBurst 0 read
    // index 9.
    Vector2 direction = gameMan.randomVector[currentClip * burstSize - currentBurst - 1];

    // x scales the spread radius by accuracy and current recoil; y picks the direction around the
    // forward axis.
    float dist = direction.x * accuracy * recoilFactor;
    float angle = direction.y * 2 * Mathf.PI;
    Vector3 localDirection = ( dist * Mathf.Cos(angle) * Vector3.right                      + 
                               dist * Mathf.Sin(angle) * Vector3.up                         +  
                               Vector3.forward);
    
    return player.originT.TransformDirection(localDirection);
  }

  public override bool HitCheck(out RaycastHit hit)
  {
    // An empty clip or a burst slot out of range means no shot.
    if (currentClip <= 0 || currentBurst < 0 || currentBurst >= burstSize)
    {
      hit = new RaycastHit();
      return false;
    }

    Vector3 shootVector = ShootVector();
  
    if (Physics.Raycast(player.originT.position, shootVector, out hit, range, -7))
    {
      ShMovable target = hit.collider.GetComponentInParent<ShMovable>();

      if (gameMan.isClient)
      {
        if (target)
        {
          target.clMovable.PlayHitEffect(hit);
        }
        else if (!hit.collider.GetComponentInParent<ShEntity>())
        {
          gameMan.debrisBuffer.Execute(hit);
        }

        gameMan.trailBuffer.Execute(GetPosition(), hit.point);
      }
      // Only a hit on a movable counts; other hits return false after the client effects.
      return target;
    }
    else
    {
      if (gameMan.isClient)
      {
        gameMan.trailBuffer.Execute(GetPosition(), GetPosition() + shootVector * range);
      }
      return false;
    }
  }

  public override void Use()
  {
    base.Use();
    if (player.IsPhysicalPlayer())
    {
      RemoveAmmo(false);
    }
    recoilFactor += recoil;
    // The upward tilt is capped at 10 times recoil and kept one degree short of the player's up
    // direction.
    float angle = Mathf.Min(10 * recoil, Vector3.Angle(player.GetRotationT().forward, player.GetPositionT().up) - 1);
    player.GetRotationT().Rotate(Vector3.right, -angle, Space.Self);
    if (gameMan.isClient)
    {
      flashParticles.Play();
    }
  }

  protected void FixedUpdate()
  {
    if (player && !player.IsDead())
    {
      if (recoilFactor > 1)
      {
        if (player.IsClientMain())
        {
          gameMan.UI.HUD.ScaleCrosshairs(recoilFactor);
        }
        // Recoil drains by one per second of fixed time until it drops below 1, then it is set
        // back to exactly 1.
        recoilFactor -= Time.fixedDeltaTime;
      }
      else if (recoilFactor < 1)
      {
        recoilFactor = 1;
        if (player.IsClientMain())
        {
          gameMan.UI.HUD.ScaleCrosshairs(recoilFactor);
        }
      }
    }
  }

  public override void UpdateStats(int delta)
  {
    currentClip = Mathf.Clamp(currentClip + delta, 0, clipSize);
    base.UpdateStats(delta);
  }

  public bool CanReload()
  {
    return (!reloading && currentClip < clipSize && player.playerInventory.HaveAmmo(this));
  }

  public void ReloadStart()
  {
    StartCoroutine(ReloadCoroutine());
  }

  protected virtual void OnEnable()
  {
    // Cleared on enable because the reload coroutine stops early on death and leaves the flag set.
    reloading = false;
  }

  IEnumerator ReloadCoroutine()
  {
    reloading = true;
    if (gameMan.isClient)
    {
      player.clPlayer.animator.SetTrigger("reload");
      reloadSound.Play();
    }
    float endTime = Time.time + player.switchTime * 2;
    while (Time.time < endTime)
    {
      if (player.IsDead())
      {
        yield break;
      }
      yield return new WaitForFixedUpdate();
    }
    reloading = false;
    if (player.IsPhysicalPlayer())
    {
      // targetClip caps the reserve at clipSize. With 25 ammo, 5 loaded and clipSize 10, min(10,
      // 5) = 5 rounds move; with 7 ammo, min(2, 5) = 2.
      int targetClip = Mathf.Clamp(player.playerInventory.MyItemCount(ammoItem.index) - currentClip, 0, clipSize);
      int ammoNeeded = clipSize - currentClip;
      int ammoTransferCount = Mathf.Min(targetClip, ammoNeeded);
      currentClip += ammoTransferCount;
    }
    if (player.IsClientMain())
    {
      gameMan.UI.HUD.UpdateHUDAmmo();
    }
  }

  public override bool CanUse()
  {
    if (!base.CanUse())
    {
      return false;
    }
    if (player.IsPhysicalPlayer() && currentClip <= 0)
    {
      // A dry click also holds firing off for half a second.
      nextUsableTime = Time.time + 0.5f;
      if (player.IsClientMain())
      {
        clickSound.Play();
      }
      return false;
    }
    if (reloading)
    {
      return false;
    }
    return true;
  }

  public override void HitEffect(ShMovable hitTarget, ShPlayer source, Collider collider)
  {
    hitTarget.svMovable.Damage(DamageIndex.Gun, damage, player, collider);
  }
}
