/*
 * Client side of an equipable item, covering zoom and hotbar binding. StartZoom runs a coroutine
 * that eases a zoom amount between 1 and zoomFactor for as long as the player's zoom flag keeps
 * the value it had at the start. From that amount it sets both cameras' field of view and, when
 * zoomT is set, moves the first-person camera toward zoomT. The bind actions put the shared
 * equipable into one of four slots, or replace matching slots with hands, and then refill the
 * inventory menu.
 */
using System.Collections;
using UnityEngine;

public class ClEquipable : ClItem {

    [SerializeField]
    protected ShEquipable equipable;

    public float zoomFactor;
    public Transform zoomT;
    private float zoomAmount = 1.0f;

    public virtual void StartZoom() {
        // No zoom starts while the player is switching equipment or when the main camera is not on
        // the player.
        if (equipable.player.switching || !equipable.player.gameMan.mainCamera.onPlayer) { return; }
        StartCoroutine(SetZoom());
    }

    protected IEnumerator SetZoom() {
        MainCamera mainCamera = equipable.gameMan.mainCamera;

        float normalFOV = mainCamera.defaultFOV;
        // For example, a default FOV of 60 with zoomFactor 4 gives 15 at full zoom.
        float zoomFOV = mainCamera.defaultFOV / zoomFactor;
        bool zoom = equipable.player.clPlayer.zoom;
        bool stop = false;

        if(zoom && zoomT != null) {
            mainCamera.firstPersonT.parent = zoomT;
        } else {
            mainCamera.firstPersonT.parent = mainCamera.worldCameraT;
        }
        
        // The loop ends as soon as the zoom flag changes. zoomAmount is a field, so a later run
        // continues from where this one stopped.
        while (equipable.player.clPlayer.zoom == zoom) {
            // The step is scaled by zoomFactor, so a full sweep from 1 to zoomFactor takes about
            // (zoomFactor - 1) / (3 * zoomFactor) seconds; for a factor of 4 that is 0.25 s.
            float zoomDelta = Time.deltaTime * zoomFactor * 3.0f;
            if (zoom) {
                zoomAmount += zoomDelta;
                if (zoomAmount > zoomFactor) {
                    zoomAmount = zoomFactor;
                    stop = true;
                }
            } else {
                zoomAmount -= zoomDelta;
                if (zoomAmount < 1.0f) {
                    zoomAmount = 1.0f;
                    stop = true;
                }
            }
            // Maps zoomAmount from the range 1..zoomFactor onto 0..1; a factor of 4 with an amount
            // of 2.5 gives 0.5.
            float interp = (zoomAmount - 1) / (zoomFactor - 1);
            if(zoomT != null) {
                Vector3 cameraPosition = mainCamera.worldCameraT.position;
                Quaternion cameraRotation = mainCamera.worldCameraT.rotation;
                Vector3 intendedPosition = zoomT.position;
                Quaternion intendedRotation = zoomT.rotation;
                mainCamera.firstPersonT.position = Vector3.Lerp(cameraPosition, intendedPosition, interp);
                mainCamera.firstPersonT.rotation = Quaternion.Slerp(cameraRotation, intendedRotation, interp);
            }

            
            Camera worldCamera = mainCamera.worldCamera;
            float midwayFOV = Mathf.Lerp(normalFOV, zoomFOV, interp);
            mainCamera.firstPersonCamera.fieldOfView = midwayFOV;
            worldCamera.fieldOfView = midwayFOV;

            // The clamped final frame is applied before the loop stops, so the last FOV lands
            // exactly on its target.
            if (stop) {
                break;
            } else {
                yield return new WaitForEndOfFrame();
            }
        }
    }


    public bool BindKeyTest() {
        return ButtonTest() && buttonInfo.type == ButtonType.Unequipped;
    }
    public bool UnBindKeyTest() {
        return ButtonTest() && buttonInfo.type == ButtonType.Equipped;
    }
    public void UnBindKeyAction() {
        // Every slot holding this item's index is reset to hands, not just the first one found.
        for (int i = 0; i < buttonInfo.myPlayer.clPlayer.equipable.Length; i++) {
            if (buttonInfo.myPlayer.clPlayer.equipable[i].index == entity.index) {
                buttonInfo.myPlayer.clPlayer.ChangeEquipment(i, buttonInfo.myPlayer.gameMan.hands);
            }
        }
        inventoryMenu.Refill();
    }

    private void Equip(int slot) {
        // Equips the shared ShEquipable looked up by this item's index, not this button-side copy.
        buttonInfo.myPlayer.clPlayer.ChangeEquipment(slot, buttonInfo.gameMan.entityMan.GetEntity<ShEquipable>(entity.index));
        inventoryMenu.Refill();
    }
    public void BindKey1Action() {
        Equip(0);
    }
    public void BindKey2Action() {
        Equip(1);
    }
    public void BindKey3Action() {
        Equip(2);
    }
    public void BindKey4Action() {
        Equip(3);
    }
}
