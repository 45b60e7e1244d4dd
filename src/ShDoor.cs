using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Shared door state. Open moves and turns the panel aside; every other state puts it back at
/// rest.
/// </summary>
public class ShDoor : ShEntity {

    public ClDoor clientDoor;
    public SvDoor serverDoor;
    [SerializeField]
    protected Transform doorTransform;
    public byte doorState = 0;

    public void SetDoor(byte newState) {
        doorState = newState;
        switch (newState) {
            case DoorState.Open:
                doorTransform.localPosition = Vector3.right - Vector3.forward;
                doorTransform.localRotation = Quaternion.Euler(90, 0, 0);
                break;
            default:
                doorTransform.localPosition = Vector3.zero;
                doorTransform.localRotation = Quaternion.identity;
                break;
        }
    }
}
