/*
 * Server-side pose history and broadcast for a physical entity. While its rigidbody is awake, the
 * pose goes out unreliably to nearby non-controlling players at Network.sendRate, and each send
 * also queues a timestamped NetState. A cleanup loop trims that queue to stateBufferSize every 3
 * seconds, and GetPastState interpolates it for a requested time. OnEnable starts both loops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SvPhysical : SvEntity
{
	[SerializeField]
	protected ShPhysical physical;

	private const float positionTolerance = 0.2f;

	private const float rotationTolerance = 3f;

	/// <summary>
	/// Trimmed only every 3 seconds, so the queue can briefly exceed this size.
	/// </summary>
	protected int stateBufferSize = 40;

	protected Queue<NetState> stateBuffer = new Queue<NetState>();

	private IEnumerator CleanBuffer()
	{
		while (true)
		{
			yield return new WaitForSeconds(3f);
			while (stateBuffer.Count > stateBufferSize)
			{
				stateBuffer.Dequeue();
			}
		}
	}

	/// <summary>
	/// Appends the current pose and stance stamped with Time.time; a hard push also writes the
	/// current pose into the peeked oldest state.
	/// </summary>
	public void PushStateUpdate(bool hard)
	{
		NetState netState = new NetState(Time.time, physical.GetPosition(), physical.GetRotation(), physical.GetStance());
		if (stateBuffer.Count > 0)
		{
			NetState oldest = stateBuffer.Peek();
			if (hard)
			{
				oldest.position = netState.position;
				oldest.rotation = netState.rotation;
				oldest.stance = netState.stance;
			}
		}
		stateBuffer.Enqueue(netState);
	}

	/// <summary>
	/// Walks consecutive pairs until the later timestamp reaches networkTime, or the last pair is
	/// reached. With a single state, the current pose stamped at networkTime serves as the later
	/// end. Stance comes from the earlier state and is not blended.
	/// </summary>
	public bool GetPastState(float networkTime, out Vector3 position, out Quaternion rotation, out byte stance)
	{
		position = Vector3.zero;
		rotation = Quaternion.identity;
		stance = 0;
		if (stateBuffer.Count == 0)
		{
			return false;
		}
		NetState earlier = stateBuffer.Peek();
		NetState later = earlier;
		int index = 0;
		foreach (NetState item in stateBuffer)
		{
			if (index == 0)
			{
				if (stateBuffer.Count > 1)
				{
					index++;
					continue;
				}
				later = new NetState(networkTime, physical.GetPosition(), physical.GetRotation(), physical.GetStance());
			}
			else
			{
				later = item;
			}
			if (later.timestamp >= networkTime || index == stateBuffer.Count - 1)
			{
				// The 0.01 floor keeps equal timestamps from dividing by zero.
				float interval = Mathf.Max(0.01f, later.timestamp - earlier.timestamp);
				// For states at times 1 and 2 and a networkTime of 1.5, t is 0.5, giving the
				// halfway pose. Lerp and Slerp clamp t to 0..1, so times outside the buffer return
				// its end poses.
				float t = (networkTime - earlier.timestamp) / interval;
				position = Vector3.Lerp(earlier.position, later.position, t);
				rotation = Quaternion.Slerp(earlier.rotation, later.rotation, t);
				stance = earlier.stance;
				return true;
			}
			earlier = item;
			index++;
		}
		return false;
	}

	public IEnumerator SendUpdatesToPlayers()
	{
		while (true)
		{
			// At a sendRate of 20 this waits 0.05 s.
			yield return new WaitForSeconds(1f / Network.sendRate);
			// Sleeping bodies neither send nor add history.
			if (!physical.positionRB.IsSleeping())
			{
				SendToLocalNonControlled(Channel.Unreliable, ClPacket.UpdateSmooth, physical.ID, physical.GetPosition(), physical.GetRotation());
				PushStateUpdate(false);
			}
		}
	}

	/// <summary>
	/// Skips when other is this same entity; otherwise a hard state push comes before the activate
	/// message.
	/// </summary>
	public override void SendActivateToOther(ShEntity other)
	{
		if (other != entity)
		{
			PushStateUpdate(true);
			base.SendActivateToOther(other);
		}
	}

	protected override IEnumerator CheckLocalSectors()
	{
		// The base routine runs as its own coroutine; this loop waits a frame, then checks the
		// sector once a second.
		StartCoroutine(base.CheckLocalSectors());
		yield return null;
		while (true)
		{
			yield return new WaitForSeconds(1f);
			if (sector != null)
			{
				Sector entitySector = GetEntitySector();
				if (sector.IsSameSector(entitySector))
				{
					SameSector(entitySector);
				}
				else
				{
					NewSector(entitySector);
				}
			}
			else
			{
				Debug.Log("Sector is null!");
			}
		}
	}

	protected virtual void SameSector(Sector oldSector)
	{
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		StartCoroutine(SendUpdatesToPlayers());
		StartCoroutine(CleanBuffer());
	}

	/// <summary>
	/// Teleports with velocities zeroed and sends a reliable UpdateHard to local players and this
	/// entity's own player.
	/// </summary>
	public void PlaceHard(Vector3 position, Quaternion rotation)
	{
		physical.SetTransform(position, rotation, true);
		SendToLocalAndSelf(Channel.Reliable, ClPacket.UpdateHard, physical.ID, position, rotation);
	}

	public void PlaceHard(Transform t)
	{
		PlaceHard(t.position, t.rotation);
	}

	/// <summary>
	/// Allocates 5 slots when args is null and fills slots 1 to 4 with pose and velocities. A
	/// caller passing a shorter array gets IndexOutOfRangeException.
	/// </summary>
	protected override void ActivateParameters(ref object[] args)
	{
		if (args == null)
		{
			args = new object[5];
		}
		args[1] = entity.GetPosition();
		args[2] = entity.GetRotation();
		args[3] = physical.positionRB.velocity;
		args[4] = physical.positionRB.angularVelocity;
		base.ActivateParameters(ref args);
	}
}
