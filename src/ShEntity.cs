/*
 * Shared base for networked entities, linking a server half (svEntity) and a client half
 * (clEntity) and choosing between them by gameMan.isServer. PreInitialize must run first to set
 * gameMan, ID and the matching half's netMan. Initialize then initializes that half, destroys the
 * other, and may Spawn at once. Spawn activates the object and calls Reset, which runs CleanUp,
 * moves mainT, and enters or leaves a place. Every position and rotation goes through mainT, and
 * Destroy tears down the matching half before the GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ShEntity : MonoBehaviour
{
    public ClEntity clEntity;
    public SvEntity svEntity;
    [NonSerialized]
    public bool missionEntity;
    /// <summary>
    /// Initialize sets this to true; Spawn and ShInventory.OnEnable check it before restocking.
    /// </summary>
    [NonSerialized]
    public bool isWorldEntity;
    public Renderer meshRenderer;
    public ShInventory inventory;
    public ShProcessor processor;
    [SerializeField]
    protected Transform mainT;
    [NonSerialized]
    public short ID;
    [SerializeField]
    public short index;
    [NonSerialized]
    public GameMan gameMan;
    [NonSerialized]
    public EntityMan entityMan;
    public int value;
    public Texture2D texture;
    [NonSerialized]
    public ShPlace currentPlace;

    public virtual void DestroyExtras()
    {
        if (meshRenderer)
        {
            Destroy(meshRenderer);
        }
        AudioSource[] components = GetComponents<AudioSource>();
        foreach (AudioSource comp in components)
        {
            Destroy(comp);
        }
    }

    /// <summary>
    /// Uses the network ID as the hash; ID stays 0 until PreInitialize sets it.
    /// </summary>
    public override int GetHashCode()
    {
        return ID;
    }

    protected void Start()
    {
    }

    public virtual Vector3 GetOrigin()
    {
        return mainT.position;
    }

    public virtual Transform GetRotationT()
    {
        return mainT;
    }

    public Transform GetPositionT()
    {
        return mainT;
    }

    public Transform GetParent()
    {
        return mainT.parent;
    }

    public Vector3 GetPosition()
    {
        return mainT.position;
    }
    public void SetPosition(Vector3 position)
    {
        mainT.position = position;
    }

    public virtual Quaternion GetRotation()
    {
        return mainT.rotation;
    }

    public virtual void SetRotation(Quaternion rotation)
    {
        mainT.rotation = rotation;
    }

    /// <summary>
    /// The order is CleanUp, then the side-specific Destroy, then the GameObject.
    /// Destroy(gameObject) resolves to Unity's static Object.Destroy, not to this parameterless
    /// method.
    /// </summary>
    public void Destroy()
    {
        CleanUp();
        if (gameMan.isServer)
        {
            svEntity.Destroy();
        }
        else
        {
            clEntity.Destroy();
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Coroutine that Spawn starts; after the wait it destroys only if the GameObject still exists.
    /// </summary>
    public IEnumerator DestroyDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (gameObject)
        {
            Destroy();
        }
    }

    /// <summary>
    /// Must precede Initialize, which reads gameMan. The server needs an SvNetMan and a client a
    /// ClNetMan; a mismatch throws InvalidCastException at the cast.
    /// </summary>
    public void PreInitialize(GameMan gameMan, short ID, NetMan netman)
    {
        this.gameMan = gameMan;
        this.ID = ID;
        if (gameMan.isServer)
        {
            svEntity.netMan = (SvNetMan)netman;
        }
        else
        {
            clEntity.netMan = (ClNetMan)netman;
        }
    }

    /// <summary>
    /// Both sides record the place, but only the server reparents mainT under place.interior,
    /// keeping its world pose.
    /// </summary>
    public virtual void EnterPlace(ShPlace place)
    {
        currentPlace = place;

        if(gameMan.isServer){
        	GetPositionT().SetParent(place.interior, true);
    	}
    }

    /// <summary>
    /// Clears the place; the server moves mainT under gameMan.spaces[0], keeping its world pose.
    /// </summary>
    public virtual void ExitPlace()
    {
        currentPlace = null;

        if(gameMan.isServer){
        	GetPositionT().SetParent(gameMan.spaces[0], true);
    	}
    }

    /// <summary>
    /// An index outside gameMan.spaces throws instead of returning null.
    /// </summary>
    public ShPlace FindPlace(int spaceIndex)
    {
    	return FindPlace(gameMan.spaces[spaceIndex]);
    }

    /// <summary>
    /// Linear search for the place whose interior is t. A null t, or a t no place uses as its
    /// interior, returns null.
    /// </summary>
    public ShPlace FindPlace(Transform t)
    {
        if (t)
        {
            foreach (ShPlace place in gameMan.places)
            {
                if (place.interior == t)
                {
                    return place;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Deactivating and then enabling every script means their OnEnable runs only when Spawn
    /// activates the object.
    /// </summary>
    public virtual void Initialize()
    {
        isWorldEntity = true;
        entityMan = gameMan.entityMan;
        if (gameMan.isServer)
        {
            svEntity.Initialize();
            Destroy(clEntity);
        }
        else
        {
            clEntity.Initialize();
            Destroy(svEntity);
        }
        gameObject.SetActive(false);
        EnableScripts();
        // The server spawns at once unless svEntity.randomSpawn is set. A client spawns only its
        // own player here, at its current pose, inside the place whose interior is its parent.
        if ((gameMan.isServer && !svEntity.randomSpawn) || (gameMan.isClient && this == gameMan.clNetMan.myPlayer))
        {
            Spawn(GetPosition(), GetRotation(), FindPlace(GetParent()));
        }
    }

    public virtual void CleanUp()
    {

    }

    /// <summary>
    /// A null place calls ExitPlace, so Reset always sets currentPlace either way; it also asks
    /// SetTransform to zero velocity.
    /// </summary>
    public virtual void Reset(Vector3 position, Quaternion rotation, ShPlace place)
    {
        CleanUp();
        SetTransform(position, rotation, true);
        if (place)
        {
            EnterPlace(place);
        }
        else {
            ExitPlace();
        }
    }

    /// <summary>
    /// Server only: a non-respawnable entity with a positive destroyAfter gets a timed destroy, and
    /// a respawnable world entity with an inventory restocks 10% toward its defaults.
    /// </summary>
    public virtual void Spawn(Vector3 position, Quaternion rotation, ShPlace place)
    {
        gameObject.SetActive(true);
        Reset(position, rotation, place);
        if (gameMan.isServer)
        {
            if (!svEntity.respawnable && svEntity.destroyAfter > 0f)
            {
                StartCoroutine(DestroyDelay(svEntity.destroyAfter));
            }
            if (inventory)
            {
                if (isWorldEntity && svEntity.respawnable)
                {
                    inventory.RestockAmount(0.1f);
                }
            }
        }
    }

    /// <summary>
    /// The base only moves mainT; ShPhysical's override handles zeroVelocity.
    /// </summary>
    public virtual void SetTransform(Vector3 position, Quaternion rotation, bool zeroVelocity)
    {
        SetPosition(position);
        SetRotation(rotation);
    }

    /// <summary>
    /// Covers every MonoBehaviour on this GameObject, this one included, but not components on
    /// child objects.
    /// </summary>
    public void EnableScripts()
    {
        MonoBehaviour[] scripts = GetComponents<MonoBehaviour>();
        foreach (MonoBehaviour script in scripts)
        {
            script.enabled = true;
        }
    }

    public virtual ShPlayer Controller()
    {
        return null;
    }

    /// <summary>
    /// Casts 0.5 units along -up from 0.1 above the position, so it detects ground down to about
    /// 0.4 below the pivot.
    /// </summary>
    public bool Grounded()
    {
        return Physics.Raycast(GetPosition() + (mainT.up * 0.1f), -mainT.up, 0.5f, -7);
    }
}
