using UnityEngine;

/// <summary>
/// Client side of a light; all behaviour is inherited.
/// </summary>
public class ClLight : ClEquipable {

}
