using UnityEngine;

/// <summary>
/// Base of inventory items; an item is rebuilt on a player by stripping its world colliders and the
/// side-specific scripts.
/// </summary>
public abstract class ShItem : ShEntity
{
  public ClItem clItem;

  public string itemName;

  public bool illegal;

  public float weight;

  [System.NonSerialized]
  public ShPlayer player;

  public virtual void InitializeOnPlayer(ShPlayer player)
  {
    this.player = player;
    gameMan = player.gameMan;
    // Colliders are removed so the held item does not collide with its owner or the world.
    Collider[] colliders = GetComponents<Collider>();
    foreach (Collider c in colliders)
    {
      Destroy(c);
    }
    if (gameMan.isServer)
    {
      DestroyExtras();
      Destroy(clEntity);
    }
    else
    {
      if (player.clPlayer.isMain && gameMan.mainCamera.onPlayer)
      {
        gameObject.layer = GameMan.firstPersonLayer; // don't draw item models in main camera
      }
      Destroy(svEntity);
    }
    EnableScripts();
    gameObject.SetActive(true);
  }

  /// <summary>
  /// Value of a number of items of this type.
  /// </summary>
  /// <param name="count">Number of items already transfered.</param>
  /// <param name="markup">True for a sell. False for a buy.</param>
  public int GetValue(int count, bool markup)
  {
    // The markup applies a factor of 1.5. The price then falls with the count already moved: value
    // 100 gives 100 at count 0, and count 9 gives ceil(100 / 10^0.1) = 80.
    float targetValue = markup ? value * 1.5f : value;
    return Mathf.CeilToInt(targetValue / Mathf.Pow(count + 1, 0.1f));
  }
}
