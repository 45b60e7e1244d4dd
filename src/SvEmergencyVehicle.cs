using System.Collections;
using UnityEngine;

/// <summary>
/// Parameters and actions that affect server vehicle entities.
/// </summary>
public class SvEmergencyVehicle : SvVehicle
{
    #region Instance Variables

    [SerializeField] protected ShEmergencyVehicle emergencyVehicle;

    #endregion
    #region Monobehavior Functions

    protected override void ActivateParameters(ref object[] args)
    {
        // Slot 9 follows the nine vehicle slots and matches ClEmergencyVehicle reading the siren
        // last.
        if (args == null) args = new object[10]; // Extented from ShVehicle
        args[9] = emergencyVehicle.siren;
        base.ActivateParameters(ref args);
    }

    public IEnumerator ClearPath()
    {
        // The loop ends as soon as the siren goes off; it must be started again for each siren
        // activation.
        while (emergencyVehicle.siren)
        {
            if (Physics.Raycast(emergencyVehicle.GetPositionT().TransformPoint(frontOffset),
                emergencyVehicle.GetPositionT().forward, out RaycastHit hit, 50, 1024))
            {
                ShVehicle shVehicle = hit.collider.GetComponent<ShVehicle>();
                if (shVehicle)
                {
                    ShPlayer driver = shVehicle.GetDriver();
                    // Only server-run drivers are told to give way; real players are left alone,
                    // and drivers already in state 2 are not set again.
                    if (driver && driver.svPlayer.IsServerside() && driver.svPlayer.currentState.index != 2)
                        driver.svPlayer.SetState(2);
                }
            }
            yield return new WaitForSeconds(0.25f);
        }
    }

    #endregion
}
