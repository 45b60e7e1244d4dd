// Stand-in for the Unity engine: rigid bodies (moved by Physics.Simulate), force modes and character joints.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public class Rigidbody : Component
    {
        internal const float SleepDelay = 0.5f;

        [NonSerialized] internal Vector3 pendingAcceleration;
        [NonSerialized] internal float stillTime;
        [NonSerialized] internal Vector3 lastPosition;
        [NonSerialized] internal Quaternion lastRotation;
        [NonSerialized] internal readonly List<Collider> colliders = new List<Collider>();
        [NonSerialized] internal readonly List<Collider> solids = new List<Collider>();
        [NonSerialized] internal readonly List<WheelCollider> wheels = new List<WheelCollider>();
        internal Vector3 linearVelocity;
        internal Vector3 spin;

        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }

        public Rigidbody()
        {
            Physics.Register(this);
        }

        public Vector3 velocity
        {
            get { return linearVelocity; }
            set
            {
                linearVelocity = value;
                stillTime = 0f;
            }
        }

        public Vector3 angularVelocity
        {
            get { return spin; }
            set
            {
                spin = value;
                stillTime = 0f;
            }
        }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceMode.Force);
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (force == Vector3.zero)
                return;
            stillTime = 0f;
            if (mode == ForceMode.Force)
                pendingAcceleration += force / mass;
            else if (mode == ForceMode.Acceleration)
                pendingAcceleration += force;
            else if (mode == ForceMode.Impulse)
                linearVelocity += force / mass;
            else
                linearVelocity += force;
        }

        /// <summary>
        /// MovePosition and MoveRotation set the transform at once in this stub, whereas Unity
        /// applies them at the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }

        public void MoveRotation(Quaternion rot)
        {
            transform.rotation = rot;
        }

        public bool IsSleeping()
        {
            return isKinematic || stillTime >= SleepDelay;
        }
    }

    /// <summary>
    /// This is empty and derives straight from Component, whereas Unity's CharacterJoint derives
    /// from Joint and has swing and twist limits.
    /// </summary>
    public class CharacterJoint : Component
    {
    }
}
