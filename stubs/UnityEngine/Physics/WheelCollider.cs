// Stand-in for the Unity engine: wheel colliders, a downward ray per wheel that Physics.Simulate uses to drive the car.
using System;

namespace UnityEngine
{
    public struct WheelHit
    {
        public float force { get; internal set; }
        public float forwardSlip { get; internal set; }
        public float sidewaysSlip { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public class WheelCollider : Collider
    {
        [NonSerialized] internal bool grounded;
        [NonSerialized] internal float groundDistance;
        [NonSerialized] internal WheelHit groundHit;

        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float suspensionDistance { get; set; } = 0.3f;
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }

        internal override Bounds ComputeBounds()
        {
            return new Bounds(transform.TransformPoint(center), Vector3.one * (radius * 2f));
        }

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            Transform t = transform;
            pos = t.TransformPoint(center);
            if (grounded)
                pos -= t.up * (groundDistance - radius);
            // Here the pose turns only by the steer angle, whereas Unity's also rolls the wheel
            // about its axle as it spins.
            quat = t.rotation * Quaternion.AngleAxis(steerAngle, Vector3.up);
        }

        public bool GetGroundHit(out WheelHit hit)
        {
            hit = groundHit;
            return grounded;
        }
    }
}
