/*
 * Client-side smoothing for networked physics objects. Local drag is switched off, and each
 * received position and rotation is chased by setting rigidbody velocities that close the gap
 * within one send interval, scaled by lagFactor. latestState and lastState hold the last two
 * updates; ResetUpdateStates collapses both onto the current transform. A coroutine snaps an
 * object that the local player does not control to its latest state once updates stop, and
 * collisions play a random sound that gets louder with impact speed.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.Networking;

public class ClPhysical : ClEntity
{
  [SerializeField]
  protected ShPhysical physical;
  float clientDrag;
  float clientAngularDrag;

  [SerializeField]
  public AudioSource[] collisionSounds;

  [System.NonSerialized]
  public NetState latestState = new NetState();
  [System.NonSerialized]
  public NetState lastState = new NetState();
  [System.NonSerialized]
  public float lagFactor = 1;

  /// <summary>
  /// RotationVelocity skips the angular velocity update when the rotation difference equals this
  /// value.
  /// </summary>
  Quaternion bad = new Quaternion(0, 0, 0, -1);

  public override void Initialize()
  {
    base.Initialize();
    // The authored drag values are kept so that RealPhysicsActive(true) can restore them.
    clientDrag = physical.positionRB.drag;
    clientAngularDrag = physical.positionRB.angularDrag;
    RealPhysicsActive(false);
  }

  public void RealPhysicsActive(bool setting)
  {
    if (setting)
    {
      physical.positionRB.drag = clientDrag;
      physical.positionRB.angularDrag = clientAngularDrag;
    }
    else
    {
      physical.positionRB.drag = 0;
      physical.positionRB.angularDrag = 0;
    }
  }

  protected void PositionVelocity()
  {
    // With sendRate 10 and lagFactor 1, a 0.5 unit gap gives 5 units per second, which covers the
    // gap by the next update.
    physical.positionRB.velocity = (latestState.position - physical.GetPosition()) * Network.sendRate * lagFactor;
  }

  protected void RotationVelocity()
  {
    Quaternion difference = latestState.rotation * Quaternion.Inverse (physical.GetRotation());
    
    if (difference != bad)
    {
      float angle;
      Vector3 axis;
    
      difference.ToAngleAxis (out angle, out axis);
      // DeltaAngle maps the angle into -180..180, so 270 degrees becomes -90 and the shorter turn
      // is taken.
      angle = Mathf.DeltaAngle(0, angle);

      physical.positionRB.angularVelocity = axis * angle * Mathf.Deg2Rad * Network.sendRate * lagFactor;
    }
  }

  protected virtual void SetVelocities()
  {
    PositionVelocity();
    RotationVelocity();
  }

  public void UpdateLatestState(Vector3 position, Quaternion rotation)
  {
    lastState.Set(latestState);
    latestState.Set(Time.time, position, rotation, physical.GetStance());
    // This is the gap measured in send intervals. Updates 0.27 s apart at sendRate 10 give 2.7;
    // Round gives 3, so 2 is subtracted and 0.7 remains.
    lagFactor = (latestState.timestamp - lastState.timestamp) * Network.sendRate;
    if (lagFactor > 1.5f)
    {
      lagFactor -= Mathf.Round(lagFactor) - 1;
    }
    SetVelocities();
  }

  protected virtual void OnEnable()
  {
    StartCoroutine(Resetter());
  }

  public void ResetUpdateStates()
  {
    latestState.Set(Time.time, physical.GetPosition(), physical.GetRotation(), physical.GetStance());
    lastState.Set(latestState);
  }

  IEnumerator Resetter()
  {
    while (true)
    {
      yield return new WaitForSeconds(5);
      if (physical.Controller() != netMan.myPlayer)
      {
        // The snap happens only when no update has arrived for two send intervals, for example 0.2
        // s at sendRate 10.
        if (Time.time - latestState.timestamp > 2 / Network.sendRate)
        {
          physical.SetTransform(latestState.position, latestState.rotation, true);
        }
      }
    }
  }

  public override void ClActivateEntity(NetworkReader reader)
  {
    base.ClActivateEntity(reader);
  
    ResetTransformAndStates(reader.ReadVector3(), reader.ReadQuaternion(), false);

    physical.positionRB.velocity = reader.ReadVector3();
    physical.positionRB.angularVelocity = reader.ReadVector3();
  }

  protected void OnCollisionEnter(Collision collision)
  {
    if (collisionSounds.Length == 0)
    {
      return;
    }
    // Only the speed along the first contact normal counts. With a minimum of 2 and a dot product
    // of 7, the volume is 0.5.
    float intensity = Vector3.Dot(collision.relativeVelocity, collision.contacts[0].normal);
    if (intensity <= entity.gameMan.collisionDamageMinimum)
    {
      return;
    }
    intensity -= entity.gameMan.collisionDamageMinimum;
    AudioSource source = collisionSounds[Random.Range(0, collisionSounds.Length)];
    source.volume = intensity * 0.1f;
    source.Play();
  }

  public void ResetTransformAndStates(Vector3 position, Quaternion rotation, bool zeroVelocity)
  {
    physical.SetTransform(position, rotation, zeroVelocity);
    ResetUpdateStates();
  }
}
