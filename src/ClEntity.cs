/*
 * Client-side part of a world entity. On Initialize it registers the shared entity with the client
 * network manager, and on Destroy it removes it. Its action methods send packets to the server
 * carrying the entity ID. Highlighting swaps the renderer's shared materials for outline-shader
 * copies, which are made on first use and destroyed on Destroy. Entity data updates the transform
 * and mission flag, and activation respawns the entity at its current position and rotation.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;

public class ClEntity : ClActionable {
    [SerializeField]
    protected ShEntity entity;

    [System.NonSerialized]
    public UI UI;

    /// <summary>
    /// originalMaterials keeps the renderer's shared materials for restoring, and
    /// highlightedMaterials keeps this renderer's own copies.
    /// </summary>
    protected Material[] originalMaterials;
    protected Material[] highlightedMaterials;
    [System.NonSerialized]
    public ClNetMan netMan;
    
    private void InitializeMaterials() {
        originalMaterials = entity.meshRenderer.sharedMaterials;
        // Reading materials creates instanced copies for this renderer, so changing their shader
        // leaves the shared material assets untouched.
        highlightedMaterials = entity.meshRenderer.materials;
        foreach(Material mat in highlightedMaterials) {
            mat.shader = entity.gameMan.outlineShader;
        }
    }

    public override void Initialize() {
        UI = entity.gameMan.UI;
        netMan = entity.gameMan.clNetMan;
        netMan.entities.Add(entity);
        // The base refresh runs after UI and netMan are set, so actions bound to it can use them.
        base.Initialize();
    }

    private void CleanUpMaterials() {
        entity.meshRenderer.sharedMaterials = originalMaterials;
        foreach(Material mat in highlightedMaterials) {
            Object.Destroy(mat);
        }
    }

    public virtual void Destroy() {
        // highlightedMaterials stays null until the first highlight of an entity with a renderer,
        // so entities that were never highlighted skip the cleanup.
        if(highlightedMaterials != null) {
            CleanUpMaterials();
        }
        netMan.entities.Remove(entity);
    }

    public void ClDeactivateEntity() {
        entity.CleanUp();
        gameObject.SetActive(false);
    }
    public virtual void ClActivateEntity(NetworkReader reader) {

        entity.Spawn(entity.GetPosition(), entity.GetRotation(), null);
    }

    public bool ViewTest() {
        return entity.isWorldEntity;
    }
    public void ViewAction() {
        netMan.SendToServer(Channel.Reliable, SvPacket.View, entity.ID);
    }
    public void RobAction() {
        netMan.SendToServer(Channel.Reliable, SvPacket.Rob, entity.ID);
    }
    public void GetEntityValueAction() {
        netMan.SendToServer(Channel.Reliable, SvPacket.GetEntityValue, entity.ID);
    }
    public void BuyAction() {
        netMan.SendToServer(Channel.Reliable, SvPacket.BuyEntity, entity.ID);
    }

    public bool ProcessTest() {
        return entity.isWorldEntity && entity.processor;
    }
    public void ProcessAction() {
        netMan.SendToServer(Channel.Reliable, SvPacket.Process, entity.ID);
    }

    public void AccessATMAction() {
        // The ATM opens only at wanted level zero; at any other level the player gets a
        // locked-account message and nothing is sent.
        if(netMan.myPlayer.wantedLevel == 0) {
            netMan.SendToServer(Channel.Reliable, SvPacket.AccessATM, entity.ID);
        } else {
            UI.ShowGameMessage("Criminal Activity: Account Locked");
        }
    }

    public void CollectAction() {
        netMan.SendToServer(Channel.Reliable, SvPacket.Collect, entity.ID);
    }

    public virtual void ClEntityData(NetworkReader reader) {
        // Fields are read in a fixed order: position, rotation, then the mission flag. The sender
        // must write them in that same order.
        entity.SetTransform(reader.ReadVector3(), reader.ReadQuaternion(), false);
        entity.missionEntity = reader.ReadBoolean();
    }

    public void HighlightEntity(bool setting) {
        // Entities without a mesh renderer ignore highlighting entirely.
        if(entity.meshRenderer) {
            if(highlightedMaterials == null) {
                InitializeMaterials();
            }
            if (setting) {
                entity.meshRenderer.sharedMaterials = highlightedMaterials;
            } else {
                entity.meshRenderer.sharedMaterials = originalMaterials;
            }
        }
    }
}
