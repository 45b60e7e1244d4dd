/*
 * Shared emergency vehicle state: the siren flag, cleared on every spawn.
 */
using UnityEngine;

public class ShEmergencyVehicle : ShVehicle
{
    #region Instance Variables

    public ClEmergencyVehicle clEmergencyVehicle;
    public SvEmergencyVehicle svEmergencyVehicle;

    /// <summary>If this vehicle has its siren and lights on.</summary>
    [System.NonSerialized] public bool siren;

    #endregion
    #region Movement Control Functions

    public override void Spawn(Vector3 position, Quaternion rotation, ShPlace place)
    {
        base.Spawn(position, rotation, place);
        // Set after the base spawn so a respawned vehicle always starts silent.
        siren = false;
    }

    #endregion
}
