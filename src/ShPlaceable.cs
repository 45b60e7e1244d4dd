/*
 * Placing an entity from the player's hand. A ray from the player's origin finds a point on the
 * default layer, and a box the size of the entity's collider, turned to the player's facing, must
 * fit there. The local client runs a coroutine that moves a copy of the entity without its
 * collider to the aimed point each frame and tints it with the good or bad material. On use the
 * server spawns the entity and removes one item.
 */
using System.Collections;

using UnityEngine;

public class ShPlaceable : ShUsable
{
  [SerializeField]
  protected Material goodMaterial;
  [SerializeField]
  protected Material badMaterial;

  /// <summary>
  /// This is the last placement ray hit. CanPlace reads it, so a ray must run before each check.
  /// </summary>
  protected RaycastHit hit;

  protected GameObject blueprint;
  protected Transform blueprintTransform;
  protected MeshRenderer blueprintRenderer;
  /// <summary>
  /// Tracks the material last applied, so the material is swapped only when the result changes.
  /// </summary>
  protected bool isGood;

  [SerializeField]
  protected GameObject placeableEntity;
  [SerializeField]
  protected bool showInHand;

  protected Vector3 colliderCenter;
  protected Vector3 colliderExtents;

  /// <summary>
  /// The entity's box is tested at the hit point with the player's facing. A hit on the default
  /// layer blocks placement.
  /// </summary>
  protected virtual bool CanPlace()
  {
    return !Physics.CheckBox(hit.point + colliderCenter, colliderExtents, 
                             player.GetPositionT().rotation, GameMan.defaultMask);
  }

  public override void InitializeOnPlayer(ShPlayer player)
  {
    BoxCollider bc = placeableEntity.GetComponent<BoxCollider>();
    colliderCenter.Set(bc.center.x, bc.center.y + 0.2f, bc.center.z); // offset ground collider up a bit
    colliderExtents = bc.size * 0.5f;

    base.InitializeOnPlayer(player);

    if (gameMan.isClient)
    {
      if (!showInHand)
      {
        // Without showInHand the held mesh is removed and only the blueprint shows.
        Destroy(meshRenderer);
      }
      if (player.clPlayer.isMain)
      {
        StartCoroutine(UpdateBlueprint());
      }
    }
  }

  public override bool HitCheck(out RaycastHit hit)
  {
    // The hit is stored in the field first, so CanPlace tests this ray's point.
    bool good = Physics.Raycast(player.originT.position, player.originT.forward, out this.hit, range, GameMan.defaultMask) && CanPlace();
    hit = this.hit;
    
    if (player.IsClientMain() && !good)
    {
      gameMan.UI.ShowGameMessage("Not a suitable area");
    }

    return good;
  }

  public override void HitComplete(RaycastHit hit)
  {
    if (gameMan.isServer)
    {
      gameMan.svNetMan.AddNewEntity(placeableEntity, player.GetParent(), hit.point, player.GetPositionT().rotation, false, false);
      RemoveAmmo(true);
    }
    else
    {
      player.clPlayer.animator.SetTrigger("fire");
    }
  }

  protected void OnDestroy()
  {
    if (blueprint)
    {
      Destroy(blueprint);
    }
  }

  protected void SetMaterial(bool good)
  {
    isGood = good;
    Material material;
    if (good)
    {
      material = goodMaterial;
    }
    else
    {
      material = badMaterial;
    }
    // sharedMaterials returns an array, so it is filled and then assigned back for the change to
    // apply.
    Material[] materials = blueprintRenderer.sharedMaterials;
    for (int i = 0; i < materials.Length; i++)
    {
      materials[i] = material;
    }
    blueprintRenderer.sharedMaterials = materials;
  }
  
  protected IEnumerator UpdateBlueprint()
  {
    blueprint = Instantiate(placeableEntity);
    // The copy loses its box collider, so it cannot block the ray or the box test that places it.
    Destroy(blueprint.GetComponent<BoxCollider>());
    blueprintTransform = blueprint.GetComponent<Transform>();
    blueprintRenderer = blueprint.GetComponent<MeshRenderer>();

    SetMaterial(true);

    while (true)
    {
      if (Physics.Raycast(player.originT.position, player.originT.forward, out hit, range, GameMan.defaultMask))
      {
        blueprintTransform.position = hit.point;
        blueprintTransform.rotation = player.GetPositionT().rotation;
        HandleRenderer(true);
      }
      else
      {
        HandleRenderer(false);
      }
      yield return null;
    }
  }

  protected void HandleRenderer(bool draw)
  {
    if (draw)
    {
      if (CanPlace())
      {
        if (!isGood)
        {
          SetMaterial(true);
        }
      }
      else
      {
        if (isGood)
        {
          SetMaterial(false);
        }
      }
      if (!blueprintRenderer.enabled)
      {
        blueprintRenderer.enabled = true;
      }
    }
    else
    {
      if (blueprintRenderer.enabled)
      {
        blueprintRenderer.enabled = false;
      }
    }
  }
}
