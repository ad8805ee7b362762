// Stand-in written for this project: plays the part of Unity's object model (objects, game objects, components, transforms, coroutines, attributes) so the game's scripts build and run outside the engine. It is not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine;

public class Object {
    static int nextId;
    int id = ++nextId;
    string objName = "";
    internal bool destroyed;
    public HideFlags hideFlags;

    public virtual string name { get => objName; set => objName = value; }
    public int GetInstanceID() => id;
    public override string ToString() => name + " (" + GetType().FullName + ")";
    public override int GetHashCode() => id;
    public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
    static bool Dead(Object o) => (object)o == null || o.destroyed;
    public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !Dead(o);

    public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, false, default, default);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, true, position, rotation);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, true, true, position, rotation);
    public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace = false) where T : Object => (T)Clone(original, parent, instantiateInWorldSpace, false, default, default);

    static Object Clone(Object src, Transform parent, bool stays, bool pose, Vector3 pos, Quaternion rot) {
        if (Dead(src)) throw new ArgumentException("The Object you want to instantiate is null.");
        if (src is ScriptableObject so) return Cloner.CloneAsset(so);
        var go = src as GameObject ?? (src as Component)?.gameObject;
        // Unity can instantiate any object, such as a material or an audio clip. This stub throws
        // for everything except game objects, components and scriptable objects.
        if ((object)go == null) throw new ArgumentException("Only game objects, components and scriptable objects can be instantiated here.");
        var map = Cloner.CloneTree(go);
        var copy = (GameObject)map[go];
        copy.name = go.name + "(Clone)";
        if ((object)parent != null) copy.transform.Attach(parent, stays);
        if (pose) {
            copy.transform.rotation = rot;
            copy.transform.position = pos;
        }
        if (Host.building == 0) Host.Refresh(copy);
        return (Object)map[src];
    }

    public static void Destroy(Object obj, float t = 0f) {
        if (!Dead(obj)) Host.pendingDestroys.Add((obj, Time.t + t));
    }

    /// <summary>
    /// The allowDestroyingAssets flag is ignored here, whereas Unity refuses to destroy an asset
    /// unless it is true.
    /// </summary>
    public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => Host.DestroyNow(obj);

    public static T FindObjectOfType<T>() where T : Object {
        foreach (var g in Host.Live(true))
            foreach (var c in g.comps)
                if (c is T t) return t;
        return null;
    }
}

public sealed class GameObject : Object {
    internal readonly List<Component> comps = new();
    internal bool prefabRoot, selfActive = true;

    public Transform transform { get; }
    /// <summary>
    /// Any string is accepted as a tag here, whereas Unity throws when a tag that is not defined in
    /// the project is assigned.
    /// </summary>
    public string tag { get; set; } = "Untagged";
    public GameObject gameObject => this;
    public bool activeSelf => selfActive;
    public bool activeInHierarchy => !destroyed && selfActive && ((object)transform.par == null || transform.par.gameObject.activeInHierarchy);

    public GameObject() : this("New Game Object") { }

    public GameObject(string name) {
        this.name = name;
        transform = new Transform { gameObject = this };
        comps.Add(transform);
        Host.objects.Add(this);
    }

    internal bool IsScene {
        get {
            for (var t = transform; (object)t != null; t = t.par)
                if (t.gameObject.prefabRoot) return false;
            return true;
        }
    }

    public void SetActive(bool value) {
        if (selfActive == value) return;
        selfActive = value;
        Host.Refresh(this);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type) {
        if (type == typeof(Transform)) return transform;
        var c = (Component)Activator.CreateInstance(type, true);
        c.gameObject = this;
        comps.Add(c);
        if (c is MonoBehaviour m) Host.Sync(m);
        return c;
    }

    public T GetComponent<T>() {
        foreach (var c in comps) if (c is T t) return t;
        return default;
    }

    public Component GetComponent(Type type) {
        foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
        return null;
    }

    public T[] GetComponents<T>() {
        var r = new List<T>();
        foreach (var c in comps) if (c is T t) r.Add(t);
        return r.ToArray();
    }

    public T GetComponentInChildren<T>(bool includeInactive = false) {
        var r = new List<T>();
        Collect(this, includeInactive, r, true);
        return r.Count > 0 ? r[0] : default;
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
        var r = new List<T>();
        Collect(this, includeInactive, r, false);
        return r.ToArray();
    }

    static bool Collect<T>(GameObject g, bool inactive, List<T> r, bool first) {
        if (!inactive && !g.activeInHierarchy) return false;
        foreach (var c in g.comps)
            if (c is T t) {
                r.Add(t);
                if (first) return true;
            }
        foreach (var k in g.transform.kids)
            if (Collect(k.gameObject, inactive, r, first)) return true;
        return false;
    }

    public static GameObject FindWithTag(string tag) {
        foreach (var g in Host.Live(true)) if (g.tag == tag) return g;
        return null;
    }
}

public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public string tag { get => gameObject.tag; set => gameObject.tag = value; }
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public Component GetComponent(Type type) => gameObject.GetComponent(type);
    public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
}

public class Behaviour : Component {
    internal bool on = true;

    public bool enabled {
        get => on;
        set {
            if (on == value) return;
            on = value;
            if (this is MonoBehaviour m) Host.Sync(m);
        }
    }
}

public class MonoBehaviour : Behaviour {
    internal bool awoken, onEnabled, started;

    public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCo(this, routine);

    public void StopAllCoroutines() {
        foreach (var c in Host.coroutines) if (ReferenceEquals(c.owner, this)) c.done = true;
    }
}

public class ScriptableObject : Object {
    internal bool awoken;

    public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

    public static ScriptableObject CreateInstance(Type type) {
        var s = (ScriptableObject)Activator.CreateInstance(type, true);
        Wake(s);
        return s;
    }

    internal static void Wake(ScriptableObject s) {
        s.awoken = true;
        Host.Call(s, "Awake");
        Host.Call(s, "OnEnable");
    }
}

public sealed class Transform : Component {
    internal Transform par;
    internal readonly List<Transform> kids = new();

    internal Transform() { }

    public Vector3 localPosition { get; set; }
    public Quaternion localRotation { get; set; } = Quaternion.identity;
    public Vector3 localScale { get; set; } = Vector3.one;
    public Transform parent { get => par; set => SetParent(value, true); }
    public int childCount => kids.Count;
    public Transform GetChild(int index) => kids[index];

    public Transform root {
        get {
            var t = this;
            while ((object)t.par != null) t = t.par;
            return t;
        }
    }

    /// <summary>
    /// The stub multiplies scales axis by axis and ignores parent rotation, so under a rotated
    /// parent it differs from Unity, whose lossy scale comes from the full world matrix. For
    /// example, a parent scale of (2,1,1) and a child scale of (1,3,1) give (2,3,1) here, whatever
    /// the parent's rotation.
    /// </summary>
    public Vector3 lossyScale => (object)par == null ? localScale : Vector3.Scale(par.lossyScale, localScale);

    public Quaternion rotation {
        get => (object)par == null ? localRotation : par.rotation * localRotation;
        set => localRotation = (object)par == null ? value : Quaternion.Inverse(par.rotation) * value;
    }

    public Vector3 position {
        get => (object)par == null ? localPosition : par.TransformPoint(localPosition);
        set => localPosition = (object)par == null ? value : par.InverseTransformPoint(value);
    }

    public Vector3 up => rotation * Vector3.up;
    public Vector3 right => rotation * Vector3.right;
    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
    public Vector3 InverseTransformPoint(Vector3 p) => Div(Quaternion.Inverse(rotation) * (p - position), lossyScale);

    static Vector3 Div(Vector3 a, Vector3 b) =>
        new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

    public void SetParent(Transform p, bool worldPositionStays = true) {
        Attach(p, worldPositionStays);
        Host.Refresh(gameObject);
    }

    internal void Attach(Transform p, bool stays) {
        for (var t = p; (object)t != null; t = t.par)
            if (ReferenceEquals(t, this)) throw new InvalidOperationException("A transform cannot be parented under itself.");
        Vector3 wp = position, ws = lossyScale;
        Quaternion wr = rotation;
        par?.kids.RemoveAll(k => ReferenceEquals(k, this));
        par = p;
        p?.kids.Add(this);
        if (stays) {
            rotation = wr;
            position = wp;
            localScale = (object)p == null ? ws : Div(ws, p.lossyScale);
        }
    }
}

public class YieldInstruction { }

public sealed class WaitForSeconds : YieldInstruction {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public sealed class Coroutine : YieldInstruction {
    internal MonoBehaviour owner;
    internal readonly Stack<IEnumerator> stack = new();
    internal int frame;
    internal double wake;
    internal Coroutine waitFor;
    internal bool done;
    internal Coroutine() { }
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

[AttributeUsage(AttributeTargets.Field)]
public sealed class HideInInspector : Attribute { }

[AttributeUsage(AttributeTargets.Class)]
public sealed class CreateAssetMenuAttribute : Attribute {
    public string menuName { get; set; }
    public string fileName { get; set; }
    public int order { get; set; }
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class TextAreaAttribute : Attribute {
    public TextAreaAttribute() { }
    /// <summary>
    /// Both arguments are dropped, whereas Unity's attribute keeps them in its minLines and
    /// maxLines fields.
    /// </summary>
    public TextAreaAttribute(int minLines, int maxLines) { }
}

/// <summary>Copies objects the way Instantiate does: fresh instances, serialized fields copied, inner references remapped.</summary>
static class Cloner {
    static readonly object Skip = new object();
    static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    static FieldInfo[] Fields(Type t) {
        if (fieldCache.TryGetValue(t, out var r)) return r;
        var l = new List<FieldInfo>();
        for (var b = t; b != null && b != typeof(MonoBehaviour) && b != typeof(ScriptableObject) && b != typeof(Component) && b != typeof(Object) && b != typeof(object); b = b.BaseType)
            foreach (var f in b.GetFields(All))
                if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) l.Add(f);
        return fieldCache[t] = l.ToArray();
    }

    static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth) {
        foreach (var f in Fields(src.GetType())) {
            var v = Copy(f.GetValue(src), map, depth);
            if (v != Skip) f.SetValue(dst, v);
        }
    }

    static object Copy(object v, Dictionary<object, object> map, int depth) {
        if (v == null) return null;
        if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
        var t = v.GetType();
        if (t.IsValueType || v is string) return v;
        if (v is Array a) {
            if (a.Rank != 1) return Skip;
            var r = Array.CreateInstance(t.GetElementType(), a.Length);
            for (int i = 0; i < a.Length; i++) {
                var e = Copy(a.GetValue(i), map, depth);
                if (e != Skip) r.SetValue(e, i);
            }
            return r;
        }
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
            var r = (IList)Activator.CreateInstance(t);
            foreach (var x in (IList)v) {
                var e = Copy(x, map, depth);
                r.Add(e == Skip ? null : e);
            }
            return r;
        }
        if (depth < 10 && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System")) {
            object r;
            try { r = Activator.CreateInstance(t, true); } catch (MissingMethodException) { r = RuntimeHelpers.GetUninitializedObject(t); }
            CopyFields(v, r, map, depth + 1);
            return r;
        }
        return Skip;
    }

    internal static ScriptableObject CloneAsset(ScriptableObject s) {
        var c = (ScriptableObject)Activator.CreateInstance(s.GetType(), true);
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [s] = c };
        CopyFields(s, c, map, 0);
        c.name = s.name + "(Clone)";
        c.hideFlags = s.hideFlags;
        ScriptableObject.Wake(c);
        return c;
    }

    internal static Dictionary<object, object> CloneTree(GameObject root) {
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        var made = new List<Component>();
        var copy = Make(root, null, map, made);
        copy.transform.localPosition = root.transform.position;
        copy.transform.localRotation = root.transform.rotation;
        copy.transform.localScale = root.transform.lossyScale;
        foreach (var c in made) {
            var d = (Component)map[c];
            CopyFields(c, d, map, 0);
            if (c is Behaviour b) ((Behaviour)d).on = b.on;
        }
        return map;
    }

    static GameObject Make(GameObject s, Transform parent, Dictionary<object, object> map, List<Component> made) {
        var g = new GameObject(s.name) { tag = s.tag, selfActive = s.selfActive };
        var t = g.transform;
        t.localPosition = s.transform.localPosition;
        t.localRotation = s.transform.localRotation;
        t.localScale = s.transform.localScale;
        if ((object)parent != null) {
            t.par = parent;
            parent.kids.Add(t);
        }
        map[s] = g;
        map[s.transform] = t;
        foreach (var c in s.comps) {
            if (c is Transform) continue;
            var d = (Component)Activator.CreateInstance(c.GetType(), true);
            d.gameObject = g;
            g.comps.Add(d);
            map[c] = d;
            made.Add(c);
        }
        foreach (var k in s.transform.kids) Make(k.gameObject, t, map, made);
        return g;
    }
}
