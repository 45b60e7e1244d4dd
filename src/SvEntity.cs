/*
 * Keeps a server-side entity in step with a grid of sectors and sends each client a packet when
 * the entity comes into or leaves its view. NewSector works out a square window of sector cells
 * around the entity. It creates any cells netMan lacks, drops cells that left the window
 * (deactivating the entity for those centered there) and adds new ones (activating it). Initialize
 * announces and registers the entity. Destroy and Despawn release its sector membership. Packets
 * for a client whose holdPackets is set are queued until ReleasePackets replays them.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SvEntity : MonoBehaviour
{
	[SerializeField]
	protected ShEntity entity;
	/// <summary>
	/// Number of cells the sector window spans, passed to GetSectorLimits; CanSeeEntity also uses
	/// it as netMan.sectorSize * sectorRange for the ray length.
	/// </summary>
	public int sectorRange;
	
	[NonSerialized]
	public SvNetMan netMan;
	[NonSerialized]
	public Sector sector;
	[NonSerialized]
	public MultiDictionary<Transform, int, int, Sector> localSectors = new MultiDictionary<Transform, int, int, Sector>();
	[NonSerialized]
	public bool randomSpawn;
	[NonSerialized]
	public bool respawnable;
	[NonSerialized]
	public Vector3 originalPosition;
	[NonSerialized]
	public Quaternion originalRotation;
	[NonSerialized]
	public ShPlace originalPlace;
	/// <summary>
	/// While true, SendToEntity queues reliable packets aimed at this entity instead of sending
	/// them, and drops unreliable ones.
	/// </summary>
	[NonSerialized]
	public bool holdPackets;
	[NonSerialized]
	public List<Packet> packetQueue = new List<Packet>();

	protected string resourcePath;

	public float destroyAfter;

	public virtual int GetConnection()
	{
		return Connection.Serverside;
	}

	/// <summary>
	/// Allocates a single slot only when args is null; an array passed in keeps its length and gets
	/// only slot 0 overwritten.
	/// </summary>
	protected virtual void ActivateParameters(ref object[] args)
	{
		if (args == null)
			args = new object[1];

		args[0] = entity.ID;
	}

	public virtual void SendActivateToOther(ShEntity other)
	{
		if (other != entity)
		{
			object[] args = null;
			ActivateParameters(ref args);

			// The arguments come from ActivateParameters, which subclasses can extend, with slot 0
			// always holding the entity ID.
			SendToEntity(other, Channel.Reliable, ClPacket.ActivateEntity, args);
		}
	}

	public void SendDeactivateToOther(ShEntity other)
	{
		if (other != entity)
		{
			SendToEntity(other, Channel.Reliable, ClPacket.DeactivateEntity, entity.ID);
		}
	}

	public virtual void AddEntityPacket()
	{
		object[] args = null;
		SendToAll(Channel.Reliable, ClPacket.AddEntity, InitializeParameters(ref args, false));
	}

	public virtual void Initialize()
	{
		// The AddEntity packet goes out before this entity joins netMan.entities, so SendToAll
		// does not deliver it to the entity itself.
		AddEntityPacket();
		netMan.entities.Add(entity);

		originalPosition = entity.GetPosition();
		originalRotation = entity.GetRotation();

		ShPlace place = entity.FindPlace(entity.GetParent());

		if (place)
		{
			originalPlace = place;
			entity.EnterPlace(place);
		}

		if (entity.inventory)
		{
			entity.inventory.SvInitialize();
		}

		// Audio sources are stripped from this object only, while renderers, lights and particle
		// systems are stripped from all children too.
		foreach (AudioSource source in GetComponents<AudioSource>())
			Destroy(source);

		foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
			Destroy(renderer);

		foreach (Light light in GetComponentsInChildren<Light>())
			Destroy(light);

		foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
			Destroy(system);
	}

	protected Sector GetEntitySector()
	{
		return netMan.GetSector(entity.GetParent(), entity.GetPosition());
	}

	protected virtual IEnumerator CheckLocalSectors()
	{
		// The first sector placement waits one frame after OnEnable starts this coroutine.
		yield return null;
		NewSector(GetEntitySector());
	}

	protected virtual void NewSector(Sector newSector)
	{
		int minX, maxX, minZ, maxZ;

		// The loops below treat minX and minZ as inclusive and maxX and maxZ as exclusive bounds.
		newSector.GetSectorLimits(sectorRange, out minX, out maxX, out minZ, out maxZ);

		List<Sector> removed = new List<Sector>();

		foreach (Sector sector in localSectors)
		{
			// A cell is dropped if it belongs to another parent or falls outside the window; for
			// example, with minX 3 and maxX 6, cells at x 2 or x 6 go.
			if (sector.spaceT != entity.GetParent() || sector.x < minX || sector.x >= maxX || sector.z < minZ || sector.z >= maxZ)
			{
				foreach (ShEntity other in sector.centered)
				{
					SendDeactivateToOther(other);
				}

				sector.RemoveControlled(entity);
				removed.Add(sector);
			}
		}

		// Removal happens in a second pass so localSectors is not changed while the loop above
		// enumerates it.
		foreach (Sector sector in removed)
		{
			localSectors.Remove(sector.spaceT, sector.x, sector.z);
		}

		// The entity is uncentered from its old cell before being centered in the new one.
		if (this.sector != null)
			this.sector.RemoveCentered(entity);	

		for (int x = minX; x < maxX; x++)
		{
			for (int z = minZ; z < maxZ; z++)
			{
				if (!netMan.sectors.ContainsKey(entity.GetParent(), x, z))
				{
					netMan.sectors[entity.GetParent(), x, z] = new Sector(entity.GetParent(), x, z, netMan.checkSectors);
				}
				
				if (!localSectors.ContainsKey(entity.GetParent(), x, z))
				{
					OnAddedSector(x, z);
				}
			}
		}

		// This lookup relies on newSector's own cell lying inside the window just filled.
		sector = localSectors[entity.GetParent(), newSector.x, newSector.z];
		sector.AddCentered(entity);
	}

	protected virtual void OnAddedSector(int x, int z)
	{
		localSectors[entity.GetParent(), x, z] = netMan.sectors[entity.GetParent(), x, z];
		localSectors[entity.GetParent(), x, z].AddControlled(entity);

		foreach (ShEntity other in localSectors[entity.GetParent(), x, z].centered)
		{
			SendActivateToOther(other);
		}
	}

	/// <summary>
	/// With sendDeactivate, clients centered in each cell get a deactivate packet; entities that
	/// are serverside are skipped.
	/// </summary>
	void RemoveSectors(bool sendDeactivate)
	{
		foreach (Sector sector in localSectors)
		{
			if (sendDeactivate)
			{
				foreach (ShEntity other in sector.centered)
				{
					if (!other.svEntity.IsServerside())
						SendDeactivateToOther(other);
				}
			}

			sector.RemoveControlled(entity);
		}
			
		localSectors.Clear();
		
		if (sector != null)
		{
			sector.RemoveCentered(entity);
			sector = null;
		}
	}

	public virtual void Destroy()
	{
		if (entity.inventory)
		{
			entity.inventory.ClearAllViewers();
		}

		netMan.entities.Remove(entity);
		netMan.Disconnect(GetConnection());
		
		// Sectors are released without deactivate packets because the DestroyEntity packet below
		// goes to every client.
		RemoveSectors(false);

		SendToAll(Channel.Reliable, ClPacket.DestroyEntity, entity.ID);

		if (respawnable)
			netMan.RespawnEntity(entity);
	}

	/// <summary>
	/// Uses a strict less-than on origin distance and never includes this entity itself.
	/// </summary>
	protected T[] GetEntitiesInRange<T>(float range) where T : ShEntity
	{
		List<T> entities = new List<T>();
	
		foreach (ShEntity entity in netMan.entities)
		{
			if (entity == this.entity)
				continue;

			T castedEntity = entity as T;

			if (castedEntity && Vector3.Distance(castedEntity.GetOrigin(), this.entity.GetOrigin()) < range)
			{
				entities.Add(castedEntity);
			}
		}

		return entities.ToArray();
	}

	protected float ProximityScale(ShEntity e1, ShEntity e2, float range)
	{
		// Gives 1 at distance 0 and falls linearly to 0 at range; for range 10 and distance 4 the
		// result is (10 - 4) / 10 = 0.6.
		return (range - Vector3.Distance(e1.GetOrigin(), e2.GetOrigin())) / range;
	}

	public void ExplosionDamage(float range, float damage, ShPlayer attacker)
	{
		var entities = GetEntitiesInRange<ShPlayer>(range);

		foreach (ShMovable ply in entities)
		{
			if (ply.IsDead())
				continue;

			// Damage is the proximity scale times damage, applied against the player's first
			// collider.
			ply.svMovable.Damage(DamageIndex.Explosion, ProximityScale(ply, entity, range) * damage,
				attacker, ply.colliders[0]);
		}
	}

	public void EffectRadius(byte effectIndex, float radius)
	{
		var entities = GetEntitiesInRange<ShPlayer>(radius);

		foreach (ShPlayer ply in entities)
		{
			ply.StartEffect(effectIndex);
		}
	}

	public virtual object[] InitializeParameters(ref object[] args, bool isPlayer)
	{
		if (args == null)
			args = new object[5];

		args[0] = entity.index;
		args[1] = entity.ID;
		args[2] = entity.GetPosition();
		args[3] = entity.GetRotation();
		args[4] = entity.missionEntity;

		return args;
	}

	protected virtual void OnEnable()
	{
		if (entity.isWorldEntity)
			StartCoroutine(CheckLocalSectors());
	}

	public bool CanSeeEntity(ShEntity other)
	{
		RaycastHit hit;

		// Returns true only when the first collider hit along the ray belongs to other; a hit on
		// anything in between blocks sight.
		if (Physics.Raycast(entity.GetOrigin(), other.GetOrigin() - entity.GetOrigin(), out hit, netMan.sectorSize * other.svEntity.sectorRange, -7))
		{
			ShEntity hitEntity = hit.collider.GetComponentInParent<ShEntity>();

			return hitEntity && hitEntity == other;
		}

		return false;
	}

	/// <summary>
	/// A Serverside connection means no client, so the entity only exists on the server.
	/// </summary>
	public bool IsServerside()
	{
		return GetConnection() == Connection.Serverside;
	}

	// Remove all effects and visibilities for clients
	public void Despawn()
	{
		entity.CleanUp();
		RemoveSectors(true);
		gameObject.SetActive(false);
	}

	protected void ReleasePackets()
	{
		// The flag is cleared before replaying, then the queue is emptied once every queued packet
		// has been passed on.
		holdPackets = false;

		foreach (Packet packet in packetQueue)
		{
			packet.SendToEntity(this);
		}

		packetQueue.Clear();
	}

	#region Networking
	public virtual void SendToSelf(int channel, byte packet, params object[] args)
	{
	}

	public void SendToEntity(ShEntity toEntity, int channel, byte packet, params object [] args)
	{
		// Serverside entities have no client, so nothing is sent to them.
		if (toEntity.svEntity.IsServerside())
			return;

		// Make sure other mission players get mission packets
		if (!entity.missionEntity || netMan.missionPlayers.Contains(toEntity))
		{
			// Hold the packet instead of sending
			if (toEntity.svEntity.holdPackets)
			{
				// Unreliable packets are not queued, so they are lost while the target holds
				// packets.
				if (channel != Channel.Unreliable)
					toEntity.svEntity.packetQueue.Add(new Packet(channel, packet, args));
			}
			else
				netMan.SendToConnection(toEntity.svEntity.GetConnection(), channel, packet, args);
		}
	}

	public void SendToLocalPlayers(int channel, byte packet, params object [] args)
	{
		// Targets are entities centered in any cell this entity controls, excluding itself; an
		// entity centered in a cell reached twice gets the packet once per visit.
		foreach (Sector sector in localSectors)
		{
			foreach (ShEntity entity in sector.centered)
			{
				if (!entity.svEntity.IsServerside() && entity != this.entity)
				{
					SendToEntity(entity, channel, packet, args);
				}
			}
		}
	}

	public void SendToAllOthers(int channel, byte packet, params object [] args)
	{
		foreach (ShEntity entity in netMan.entities)
		{
			if (!entity.svEntity.IsServerside() && entity != this.entity)
			{
				SendToEntity(entity, channel, packet, args);
			}
		}
	}

	public void SendToAll(int channel, byte packet, params object [] args)
	{
		foreach (ShEntity entity in netMan.entities)
		{
			if (!entity.svEntity.IsServerside())
			{
				SendToEntity(entity, channel, packet, args);
			}
		}
	}

	public virtual void SendToLocalAndSelf(int channel, byte packet, params object [] args)
	{
		SendToLocalPlayers(channel, packet, args);
	}

	public void SendToLocalNonControlled(int channel, byte packet, params object [] args)
	{
		foreach (Sector sector in localSectors)
		{
			foreach (ShEntity entity in sector.centered)
			{
				// Skips only this entity's controller; serverside recipients are filtered out
				// inside SendToEntity.
				if (entity != this.entity.Controller())
				{
					SendToEntity(entity, channel, packet, args);
				}
			}
		}
	}
	#endregion
}
