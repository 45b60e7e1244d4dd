// Stand-in for the Unity engine: physics queries and the fixed-step simulation.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        /// <summary>Overlap that still counts as touching: a body resting on another stays within it, and a
        /// body no deeper than this in another on an axis is pushed back out rather than left inside.</summary>
        const float Skin = 0.01f;
        static readonly int[] axisOrder = { 1, 0, 2 };

        static readonly List<Collider> allColliders = new List<Collider>();
        static readonly List<Rigidbody> allBodies = new List<Rigidbody>();
        static readonly List<Collider> live = new List<Collider>();
        static readonly List<Collider> solids = new List<Collider>();
        static readonly List<Collider> onBodies = new List<Collider>();
        static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly List<Collider> near = new List<Collider>();
        static readonly List<Block> blocks = new List<Block>();
        static readonly List<Contact> contacts = new List<Contact>();
        static readonly List<Message> messages = new List<Message>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static Dictionary<Collider, List<Collider>> inside = new Dictionary<Collider, List<Collider>>();

        struct Block
        {
            public Collider own;
            public Collider other;
            public float limit;
        }

        struct Contact
        {
            public Collider own;
            public Collider other;
            public Vector3 point;
            public Vector3 normal;
            public Vector3 relativeVelocity;
        }

        struct Message
        {
            public Collider to;
            public string name;
            public object arg;
        }

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            // A mask of -1 also takes in the Ignore Raycast layer. Unity's default mask for this
            // overload, Physics.DefaultRaycastLayers, leaves that layer out.
            return Raycast(origin, direction, out hitInfo, maxDistance, -1);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(allColliders, false, origin, direction, maxDistance, layerMask, null, out hitInfo);
        }

        /// <summary>True when a non-trigger collider's bounds overlap the box (taken as its axis-aligned bounds).</summary>
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layermask)
        {
            Vector3 extents = Abs(orientation * new Vector3(halfExtents.x, 0f, 0f)) + Abs(orientation * new Vector3(0f, halfExtents.y, 0f))
                + Abs(orientation * new Vector3(0f, 0f, halfExtents.z));
            foreach (Collider c in allColliders)
            {
                // Triggers are skipped here, while Unity's CheckBox counts them under its default
                // query setting. Overlap is judged on axis-aligned bounds on both sides, so a
                // rotated box, a sphere or a capsule can report a hit where Unity's exact test of
                // the shapes would not.
                if (!Usable(c) || c.isTrigger || c is WheelCollider || !InMask(c, layermask))
                    continue;
                Bounds b = c.ComputeBounds();
                if (Overlap(center - extents, center + extents, b.min, b.max))
                    return true;
            }
            return false;
        }

        /// <summary>Called by Engine after the FixedUpdate messages of each fixed step.</summary>
        internal static void Simulate(float deltaTime)
        {
            Gather();
            contacts.Clear();
            messages.Clear();
            foreach (Rigidbody body in bodies)
            {
                if (body.isKinematic)
                    body.pendingAcceleration = Vector3.zero;
                else
                    Advance(body, deltaTime);
            }
            ReportContacts();
            ReportTriggers();
            foreach (Message m in messages)
            {
                Engine.SendMessage(m.to.gameObject, m.name, m.arg);
                if (m.to.body != null && m.to.body.gameObject != m.to.gameObject)
                    Engine.SendMessage(m.to.body.gameObject, m.name, m.arg);
            }
        }

        /// <summary>Every collider and body ever made; the destroyed ones are dropped at each step.</summary>
        internal static void Register(Collider c)
        {
            allColliders.Add(c);
        }

        internal static void Register(Rigidbody body)
        {
            allBodies.Add(body);
        }

        /// <summary>Sorts this step's enabled colliders, with their world bounds, onto the bodies they belong to.</summary>
        static void Gather()
        {
            live.Clear();
            solids.Clear();
            onBodies.Clear();
            bodies.Clear();
            allColliders.RemoveAll(c => c.destroyed);
            allBodies.RemoveAll(b => b.destroyed);
            foreach (Rigidbody body in allBodies)
            {
                if (!body.gameObject.activeInHierarchy)
                    continue;
                body.colliders.Clear();
                body.solids.Clear();
                body.wheels.Clear();
                bodies.Add(body);
            }
            foreach (Collider c in allColliders)
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy)
                    continue;
                c.body = c.GetComponentInParent<Rigidbody>();
                c.UpdateBounds();
                live.Add(c);
                bool wheel = c is WheelCollider;
                if (!c.isTrigger && !wheel)
                    solids.Add(c);
                if (c.body == null)
                    continue;
                c.body.colliders.Add(c);
                if (wheel)
                    c.body.wheels.Add((WheelCollider)c);
                else
                {
                    onBodies.Add(c);
                    if (!c.isTrigger)
                        c.body.solids.Add(c);
                }
            }
        }

        /// <summary>One step of a non-kinematic body: forces, gravity, wheels, drag, the move and the spin.</summary>
        static void Advance(Rigidbody body, float dt)
        {
            Transform t = body.transform;
            if (t.position != body.lastPosition || t.rotation != body.lastRotation)
                body.stillTime = 0f;
            Vector3 v = body.linearVelocity + body.pendingAcceleration * dt;
            body.pendingAcceleration = Vector3.zero;
            if (body.useGravity)
                v += gravity * dt;
            body.linearVelocity = v;
            if (body.wheels.Count > 0)
                Drive(body, dt);
            body.linearVelocity *= Mathf.Clamp01(1f - body.drag * dt);
            body.spin *= Mathf.Clamp01(1f - body.angularDrag * dt);
            Move(body, body.linearVelocity * dt);
            float angle = body.spin.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0f)
                t.rotation = (Quaternion.AngleAxis(angle, body.spin) * t.rotation).normalized;
            foreach (Collider c in body.colliders)
                c.UpdateBounds();
            bool still = body.linearVelocity.sqrMagnitude < 0.01f && body.spin.sqrMagnitude < 0.01f;
            body.stillTime = still ? body.stillTime + dt : 0f;
            body.lastPosition = t.position;
            body.lastRotation = t.rotation;
        }

        /// <summary>Moves the body by delta one axis at a time, stopping at the first solid collider in the way.</summary>
        static void Move(Rigidbody body, Vector3 delta)
        {
            Transform t = body.transform;
            near.Clear();
            if (body.solids.Count > 0)
            {
                Vector3 lo = body.solids[0].lo;
                Vector3 hi = body.solids[0].hi;
                foreach (Collider c in body.solids)
                {
                    lo = Vector3.Min(lo, c.lo);
                    hi = Vector3.Max(hi, c.hi);
                }
                lo = Vector3.Min(lo, lo + delta);
                hi = Vector3.Max(hi, hi + delta);
                foreach (Collider c in solids)
                    if (Touches(lo, hi, c.lo, c.hi) && (object)c.body != body && !IsUnder(c.transform, t))
                        near.Add(c);
            }
            Vector3 moved = Vector3.zero;
            // Each solid collider blocks as its world axis-aligned bounds, and the move is
            // resolved along y, then x, then z. As a result, spheres, capsules and rotated boxes
            // stop a body as if they were boxes, and an impact never turns a body. Unity collides
            // the exact shapes and gives bodies spin from their contacts.
            foreach (int axis in axisOrder)
            {
                float d = Get(delta, axis);
                if (d == 0f)
                    continue;
                float allowed = d;
                blocks.Clear();
                foreach (Collider own in body.solids)
                {
                    Vector3 lo = own.lo + moved;
                    Vector3 hi = own.hi + moved;
                    foreach (Collider c in near)
                    {
                        Vector3 clo = c.lo;
                        Vector3 chi = c.hi;
                        if (!Across(lo, hi, clo, chi, axis))
                            continue;
                        float limit;
                        if (d > 0f && Get(hi, axis) <= Get(clo, axis) + Skin && Get(hi, axis) + d > Get(clo, axis))
                            limit = Get(clo, axis) - Get(hi, axis);
                        else if (d < 0f && Get(lo, axis) >= Get(chi, axis) - Skin && Get(lo, axis) + d < Get(chi, axis))
                            limit = Get(chi, axis) - Get(lo, axis);
                        else
                            continue;
                        blocks.Add(new Block { own = own, other = c, limit = limit });
                        if (d > 0f ? limit < allowed : limit > allowed)
                            allowed = limit;
                    }
                }
                moved = With(moved, axis, allowed);
                foreach (Block b in blocks)
                    if (Mathf.Abs(b.limit - allowed) <= Skin)
                        Touch(body, b, axis, d, moved);
            }
            t.position += moved;
        }

        /// <summary>Records a contact found by Move and takes the blocked speed out of the body: against a
        /// dynamic body the two share one speed along the axis, against anything else it stops.</summary>
        static void Touch(Rigidbody body, Block b, int axis, float d, Vector3 moved)
        {
            Rigidbody other = b.other.body;
            bool dynamic = other != null && !other.isKinematic;
            Vector3 otherVelocity = dynamic ? other.linearVelocity : Vector3.zero;
            Vector3 lo = b.own.lo + moved;
            Vector3 hi = b.own.hi + moved;
            Vector3 clo = b.other.lo;
            Vector3 chi = b.other.hi;
            Vector3 point = (Vector3.Max(lo, clo) + Vector3.Min(hi, chi)) * 0.5f;
            contacts.Add(new Contact
            {
                own = b.own,
                other = b.other,
                point = With(point, axis, Get(d > 0f ? clo : chi, axis)),
                normal = With(Vector3.zero, axis, d > 0f ? -1f : 1f),
                relativeVelocity = otherVelocity - body.linearVelocity
            });
            float va = Get(body.linearVelocity, axis);
            if (dynamic)
            {
                float vb = Get(otherVelocity, axis);
                if ((va - vb) * d > 0f)
                {
                    float common = (body.mass * va + other.mass * vb) / (body.mass + other.mass);
                    body.linearVelocity = With(body.linearVelocity, axis, common);
                    other.velocity = With(otherVelocity, axis, common);
                }
            }
            else if (va * d > 0f)
                body.linearVelocity = With(body.linearVelocity, axis, 0f);
        }

        /// <summary>Crude car: grounded wheels push along the body's forward, brake (and roll to a stop), steer it like a bicycle,
        /// hold it up on the suspension and cancel most sideways sliding.</summary>
        static void Drive(Rigidbody body, float dt)
        {
            Transform t = body.transform;
            Vector3 up = t.up;
            Vector3 forward = t.forward;
            Vector3 right = t.right;
            int grounded = 0;
            int steering = 0;
            float push = 0f, brake = 0f, steer = 0f, lift = 0f;
            float front = float.NegativeInfinity, back = float.PositiveInfinity;
            foreach (WheelCollider w in body.wheels)
            {
                Vector3 centre = w.transform.TransformPoint(w.center);
                float z = t.InverseTransformPoint(centre).z;
                front = Mathf.Max(front, z);
                back = Mathf.Min(back, z);
                RaycastHit hit;
                w.grounded = Cast(live, true, centre, -up, w.radius + w.suspensionDistance, -1, t, out hit);
                w.groundDistance = hit.distance;
                w.groundHit = new WheelHit { point = hit.point, normal = hit.normal, collider = hit.collider };
                if (!w.grounded)
                    continue;
                grounded++;
                // Torque becomes acceleration directly. Unity's WheelCollider applies friction
                // curves, wheel mass and slip, none of which are used here. Sideways speed is cut
                // to a tenth each step instead of being resisted by sideways friction, and
                // sidewaysSlip is set to the raw sideways speed rather than a slip value.
                push += w.motorTorque / (w.radius * body.mass);
                // A rolling wheel is damped a little (as Unity's wheelDampingRate does): a coasting car comes to rest.
                brake += w.brakeTorque / (w.radius * body.mass) + 0.05f;
                lift += w.radius + w.suspensionDistance * 0.5f - hit.distance;
                if (w.steerAngle != 0f)
                {
                    steer += w.steerAngle;
                    steering++;
                }
            }
            if (grounded == 0)
                return;
            Vector3 v = body.linearVelocity;
            float along = Mathf.MoveTowards(Vector3.Dot(v, forward) + push * dt, 0f, brake * dt);
            float side = Vector3.Dot(v, right);
            foreach (WheelCollider w in body.wheels)
            {
                if (!w.grounded)
                    continue;
                WheelHit h = w.groundHit;
                h.force = body.mass * gravity.magnitude / grounded;
                h.sidewaysSlip = side;
                w.groundHit = h;
            }
            body.linearVelocity = forward * along + right * (side * 0.1f) + up * (lift / grounded * 0.5f / dt);
            float wheelbase = front - back;
            if (steering > 0 && wheelbase > 0f)
                body.spin = up * (along * Mathf.Tan(steer / steering * Mathf.Deg2Rad) / wheelbase);
            else
                body.spin = Vector3.zero;
        }

        static void ReportContacts()
        {
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (Contact c in contacts)
            {
                (Collider, Collider) key = (c.own, c.other);
                (Collider, Collider) back = (c.other, c.own);
                if (now.Contains(key) || now.Contains(back))
                    continue;
                now.Add(key);
                string name = touching.Contains(key) || touching.Contains(back) ? "OnCollisionStay" : "OnCollisionEnter";
                Collision mine = new Collision
                {
                    collider = c.other,
                    rigidbody = c.other.body,
                    relativeVelocity = c.relativeVelocity,
                    contacts = new ContactPoint[] { new ContactPoint { point = c.point, normal = c.normal, thisCollider = c.own, otherCollider = c.other } }
                };
                Collision theirs = new Collision
                {
                    collider = c.own,
                    rigidbody = c.own.body,
                    relativeVelocity = -c.relativeVelocity,
                    contacts = new ContactPoint[] { new ContactPoint { point = c.point, normal = -c.normal, thisCollider = c.other, otherCollider = c.own } }
                };
                messages.Add(new Message { to = c.own, name = name, arg = mine });
                messages.Add(new Message { to = c.other, name = name, arg = theirs });
            }
            // A pair that stops touching simply drops out of this set. No OnCollisionExit is ever
            // sent, unlike Unity.
            touching = now;
        }

        /// <summary>OnTriggerExit for every collider on a body that overlapped a trigger last step and no longer does.</summary>
        static void ReportTriggers()
        {
            Dictionary<Collider, List<Collider>> now = new Dictionary<Collider, List<Collider>>();
            foreach (Collider trigger in live)
            {
                if (!trigger.isTrigger || trigger is WheelCollider)
                    continue;
                List<Collider> overlapping = null;
                foreach (Collider c in onBodies)
                {
                    if (!Touches(c.lo, c.hi, trigger.lo, trigger.hi) || c == trigger || c.body == trigger.body)
                        continue;
                    if (overlapping == null)
                        overlapping = new List<Collider>();
                    overlapping.Add(c);
                }
                if (overlapping != null)
                    now[trigger] = overlapping;
                List<Collider> before;
                if (!inside.TryGetValue(trigger, out before))
                    continue;
                foreach (Collider c in before)
                {
                    if (!Usable(c) || (overlapping != null && overlapping.Contains(c)))
                        continue;
                    // Only exits are reported from this method. No OnTriggerEnter or OnTriggerStay
                    // is ever sent, whereas Unity sends both.
                    messages.Add(new Message { to = trigger, name = "OnTriggerExit", arg = c });
                    messages.Add(new Message { to = c, name = "OnTriggerExit", arg = trigger });
                }
            }
            inside = now;
        }

        /// <summary>The nearest hit along the ray. For wheels (in a step) triggers are left out and the
        /// step's bounds pass over colliders far from the ray first.</summary>
        static bool Cast(List<Collider> candidates, bool wheels, Vector3 origin, Vector3 direction, float maxDistance, int layerMask,
            Transform ignore, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float length = direction.magnitude;
            if (length == 0f)
                return false;
            direction /= length;
            bool hit = false;
            foreach (Collider c in candidates)
            {
                if (c is WheelCollider || !InMask(c, layerMask) || (wheels ? c.isTrigger : !Usable(c)))
                    continue;
                float tmin, tmax, sign;
                int axis;
                if (wheels && !(Slabs(origin - (c.lo + c.hi) * 0.5f, direction, (c.hi - c.lo) * 0.5f, out tmin, out tmax, out axis, out sign)
                    && tmax >= 0f && tmin <= maxDistance))
                    continue;
                if (ignore != null && IsUnder(c.transform, ignore))
                    continue;
                float distance;
                Vector3 normal;
                if (c.Intersect(origin, direction, out distance, out normal) && distance <= maxDistance)
                {
                    maxDistance = distance;
                    hit = true;
                    hitInfo = new RaycastHit { collider = c, point = origin + direction * distance, normal = normal, distance = distance };
                }
            }
            return hit;
        }

        static bool Usable(Collider c)
        {
            return c && c.enabled && c.gameObject.activeInHierarchy;
        }

        static bool InMask(Collider c, int layerMask)
        {
            return (layerMask & (1 << c.gameObject.layer)) != 0;
        }

        static bool IsUnder(Transform t, Transform root)
        {
            for (; t != null; t = t.parent)
                if (ReferenceEquals(t, root))
                    return true;
            return false;
        }

        static bool Overlap(Vector3 lo, Vector3 hi, Vector3 otherLo, Vector3 otherHi)
        {
            return lo.x < otherHi.x && hi.x > otherLo.x && lo.y < otherHi.y && hi.y > otherLo.y && lo.z < otherHi.z && hi.z > otherLo.z;
        }

        static bool Touches(Vector3 lo, Vector3 hi, Vector3 otherLo, Vector3 otherHi)
        {
            return lo.x <= otherHi.x && hi.x >= otherLo.x && lo.y <= otherHi.y && hi.y >= otherLo.y && lo.z <= otherHi.z && hi.z >= otherLo.z;
        }

        /// <summary>True when two boxes overlap by more than the skin on both axes other than the given one.</summary>
        static bool Across(Vector3 lo, Vector3 hi, Vector3 otherLo, Vector3 otherHi, int axis)
        {
            for (int i = 0; i < 3; i++)
                if (i != axis && Mathf.Min(Get(hi, i), Get(otherHi, i)) - Mathf.Max(Get(lo, i), Get(otherLo, i)) <= Skin)
                    return false;
            return true;
        }

        /// <summary>Ray against a box centred at the origin of its space: the entry and exit distances, and the
        /// axis and side (-1 or 1) of the face it enters by.</summary>
        internal static bool Slabs(Vector3 o, Vector3 d, Vector3 half, out float tmin, out float tmax, out int axis, out float sign)
        {
            tmin = float.NegativeInfinity;
            tmax = float.PositiveInfinity;
            axis = 0;
            sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float oi = Get(o, i);
                float di = Get(d, i);
                float h = Mathf.Abs(Get(half, i));
                if (Mathf.Abs(di) < 1e-12f)
                {
                    if (Mathf.Abs(oi) > h)
                        return false;
                    continue;
                }
                float t1 = (-h - oi) / di;
                float t2 = (h - oi) / di;
                float s = -1f;
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                    s = 1f;
                }
                if (t1 > tmin)
                {
                    tmin = t1;
                    axis = i;
                    sign = s;
                }
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax)
                    return false;
            }
            return true;
        }

        /// <summary>Where a ray (unit direction) from outside enters a sphere.</summary>
        internal static bool RaySphere(Vector3 origin, Vector3 direction, Vector3 centre, float radius, out float t)
        {
            Vector3 m = origin - centre;
            float b = Vector3.Dot(m, direction);
            float disc = b * b - (m.sqrMagnitude - radius * radius);
            t = disc < 0f ? -1f : -b - Mathf.Sqrt(disc);
            return t >= 0f;
        }

        internal static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float l2 = ab.sqrMagnitude;
            return l2 == 0f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l2);
        }

        internal static float Get(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        }

        internal static Vector3 With(Vector3 v, int axis, float value)
        {
            if (axis == 0)
                v.x = value;
            else if (axis == 1)
                v.y = value;
            else
                v.z = value;
            return v;
        }

        internal static Vector3 Abs(Vector3 v)
        {
            return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
        }
    }
}
