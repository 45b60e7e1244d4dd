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
        if (args == null) args = new object[10]; // Extended from ShVehicle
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
                emergencyVehicle.GetPositionT().forward, out RaycastHit hit, 50, GameMan.physicalMask))
            {
                ShVehicle hitVehicle = hit.collider.GetComponent<ShVehicle>();
                if (hitVehicle)
                {
                    ShPlayer driver = hitVehicle.GetDriver();
                    // Only server-run drivers are told to give way; real players are left alone,
                    // and drivers already pulling over are not set again.
                    if (driver && driver.svPlayer.IsServerside() && driver.svPlayer.currentState.index != StateIndex.PullOver)
                        driver.svPlayer.SetState(StateIndex.PullOver);
                }
            }
            yield return new WaitForSeconds(0.25f);
        }
    }

    #endregion
}
