// Stand-in written for this project: plays the part of Unity's physics (rigidbodies, 2D colliders, trigger and collision messages) so the game's scripts build and run outside the engine. It is not Unity.
using System.Collections.Generic;

namespace UnityEngine;

public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

public class Rigidbody2D : Component {
    public Vector2 velocity;
    public float drag;
    public float mass = 1f;
    Vector2 force;

    public void AddForce(Vector2 f) => force += f;
    public void AddRelativeForce(Vector2 f) => force += (Vector2)(transform.rotation * (Vector3)f);

    /// <summary>
    /// Unlike Unity's Rigidbody2D, no gravity is applied. Only the accumulated force, drag and
    /// velocity move the body.
    /// </summary>
    internal void Step(float h) {
        velocity += force / mass * h;
        force = Vector2.zero;
        velocity *= 1f / (1f + drag * h);
        transform.position += (Vector3)(velocity * h);
    }
}

public class Rigidbody : Component {
    public Vector3 angularVelocity;
    public float maxAngularVelocity = 7f;
    Vector3 torque;

    /// <summary>
    /// Mass and inertia are ignored: Force and Acceleration act alike, as do Impulse and
    /// VelocityChange, which Unity distinguishes. Step changes only the spin rate and never turns
    /// the transform.
    /// </summary>
    public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) {
        if (mode == ForceMode.Force || mode == ForceMode.Acceleration) torque += transform.rotation * t;
        else angularVelocity += transform.rotation * t;
    }

    internal void Step(float h) {
        angularVelocity += torque * h;
        torque = Vector3.zero;
        if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
    }
}

public class Collider2D : Behaviour {
    public bool isTrigger;
    public Vector2 offset;

    internal Vector2 Center => transform.TransformPoint(offset);
}

public class CircleCollider2D : Collider2D {
    public float radius = 0.5f;
    internal float R { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
}

public class BoxCollider2D : Collider2D {
    public Vector2 size = Vector2.one;
    internal Vector2 Half { get { var s = transform.lossyScale; return new Vector2(size.x * Mathf.Abs(s.x), size.y * Mathf.Abs(s.y)) * 0.5f; } }
}

public class Collision2D {
    internal Collision2D(Collider2D other, Collider2D self) { collider = other; otherCollider = self; }
    public Collider2D collider { get; }
    public Collider2D otherCollider { get; }
    public GameObject gameObject => collider.gameObject;
    public Transform transform => collider.gameObject.transform;
}

public static partial class Host {
    sealed class Contact {
        public Collider2D a, b;
        public bool trigger;
    }

    static readonly Dictionary<long, Contact> contacts = new();

    static void Physics() {
        float h = Time.fixedDeltaTime;
        var live = Live(true);
        foreach (var g in live)
            foreach (var c in g.comps.ToArray()) {
                if (c is Rigidbody2D r) r.Step(h);
                else if (c is Rigidbody r3) r3.Step(h);
            }
        var cols = new List<Collider2D>();
        foreach (var g in live)
            if (g.activeInHierarchy)
                foreach (var c in g.comps)
                    if (c is Collider2D col && col.on) cols.Add(col);
        var now = new HashSet<long>();
        var events = new List<(Contact c, bool enter)>();
        // Every pair of enabled colliders is tested, even without a Rigidbody2D, which Unity
        // requires. Overlapping bodies are never pushed apart, and only Enter and Exit messages
        // are sent, never Stay.
        for (int i = 0; i < cols.Count; i++)
            for (int j = i + 1; j < cols.Count; j++) {
                Collider2D a = cols[i], b = cols[j];
                if (ReferenceEquals(a.gameObject, b.gameObject) || !Overlap(a, b)) continue;
                long x = a.GetInstanceID(), y = b.GetInstanceID();
                long key = x < y ? (x << 32) | y : (y << 32) | x;
                now.Add(key);
                if (contacts.ContainsKey(key)) continue;
                var c = new Contact { a = a, b = b, trigger = a.isTrigger || b.isTrigger };
                contacts[key] = c;
                events.Add((c, true));
            }
        foreach (var kv in new List<KeyValuePair<long, Contact>>(contacts))
            if (!now.Contains(kv.Key)) {
                contacts.Remove(kv.Key);
                events.Add((kv.Value, false));
            }
        foreach (var (c, enter) in events) {
            string msg = (c.trigger ? "OnTrigger" : "OnCollision") + (enter ? "Enter2D" : "Exit2D");
            Send(c.a, c.b, msg, c.trigger);
            Send(c.b, c.a, msg, c.trigger);
        }
    }

    static void Send(Collider2D self, Collider2D other, string msg, bool trigger) {
        var g = self.gameObject;
        if (!g) return;
        foreach (var c in g.comps.ToArray())
            if (c is MonoBehaviour m && m.awoken && !m.destroyed) Call(m, msg, trigger ? (object)other : new Collision2D(other, self));
    }

    static bool Overlap(Collider2D a, Collider2D b) {
        if (a is BoxCollider2D && b is CircleCollider2D) (a, b) = (b, a);
        Vector2 ca = a.Center, cb = b.Center;
        if (a is CircleCollider2D ac) {
            if (b is CircleCollider2D bc) {
                float r = ac.R + bc.R;
                return (ca - cb).sqrMagnitude < r * r;
            }
            if (b is BoxCollider2D bb) {
                var e = bb.Half;
                var p = new Vector2(Mathf.Clamp(ca.x, cb.x - e.x, cb.x + e.x), Mathf.Clamp(ca.y, cb.y - e.y, cb.y + e.y));
                return (ca - p).sqrMagnitude < ac.R * ac.R;
            }
        }
        if (a is BoxCollider2D ab && b is BoxCollider2D bx) {
            Vector2 ea = ab.Half, eb = bx.Half;
            return Mathf.Abs(ca.x - cb.x) < ea.x + eb.x && Mathf.Abs(ca.y - cb.y) < ea.y + eb.y;
        }
        return false;
    }
}
