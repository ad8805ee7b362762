// Stand-in written for this project: plays the part of Unity's engine loop, time, input, resources and logging so the game's scripts build and run outside the engine. It is not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine;

/// <summary>Drives the stand-in engine: scenes, prefabs, assets, input and frames, for the console program and tests.</summary>
public static partial class Host {
    public const int ScreenWidth = 1920, ScreenHeight = 1080;
    public static readonly List<string> Errors = new();
    public static string PersistentDataPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityStandIn");
    public static Vector3 MousePosition { get; set; }

    internal static readonly List<GameObject> objects = new();
    internal static readonly List<Coroutine> coroutines = new();
    internal static readonly List<(Object obj, double due)> pendingDestroys = new();
    internal static readonly List<(string path, Object asset)> resources = new();
    internal static readonly HashSet<KeyCode> held = new(), prev = new();
    static readonly Dictionary<string, Action> scenes = new();
    internal static int building;
    internal static string activeScene = "";
    static bool inFrame;
    static string pendingLoad;
    static double accumulator;

    public static void RegisterScene(string name, Action build) => scenes[name] = build;

    public static void Build(Action action) {
        building++;
        try {
            action?.Invoke();
        } finally {
            building--;
        }
        if (building > 0) return;
        foreach (var g in Live(true))
            foreach (var c in g.comps.ToArray())
                if (c is MonoBehaviour m) Sync(m);
    }

    public static GameObject Prefab(string name) => new GameObject(name) { prefabRoot = true };

    public static T Asset<T>(string name, Action<T> setup = null) where T : ScriptableObject {
        var a = (T)Activator.CreateInstance(typeof(T), true);
        a.name = name;
        setup?.Invoke(a);
        ScriptableObject.Wake(a);
        return a;
    }

    public static T Set<T>(this T target, string field, object value) {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (var t = target.GetType(); t != null; t = t.BaseType) {
            var f = t.GetField(field, flags);
            if (f == null) continue;
            if (value is IConvertible && f.FieldType.IsPrimitive && !f.FieldType.IsInstanceOfType(value))
                value = Convert.ChangeType(value, f.FieldType, CultureInfo.InvariantCulture);
            f.SetValue(target, value);
            return target;
        }
        throw new MissingFieldException($"Host.Set: {target.GetType().Name} has no field '{field}' (base types searched too).");
    }

    /// <summary>Registers an asset for Resources.LoadAll; the same path, type and name again replaces the earlier one in place.</summary>
    public static void RegisterResource(string path, Object asset) {
        path = path.Trim('/');
        int i = resources.FindIndex(r => r.path == path && r.asset.GetType() == asset.GetType() && r.asset.name == asset.name);
        if (i >= 0) resources[i] = (path, asset);
        else resources.Add((path, asset));
    }

    public static void AddShader(string name) => Shader.Add(name);
    public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);

    public static void SetKey(KeyCode key, bool down) {
        if (down) held.Add(key);
        else held.Remove(key);
    }

    static readonly Dictionary<string, KeyCode> keyNames = KeyNames();

    static Dictionary<string, KeyCode> KeyNames() {
        var d = new Dictionary<string, KeyCode>(StringComparer.OrdinalIgnoreCase) {
            ["space"] = KeyCode.Space, ["return"] = KeyCode.Return, ["escape"] = KeyCode.Escape, ["tab"] = KeyCode.Tab,
            ["up"] = KeyCode.UpArrow, ["down"] = KeyCode.DownArrow, ["left"] = KeyCode.LeftArrow,
            ["right"] = KeyCode.RightArrow, ["left shift"] = KeyCode.LeftShift, ["right shift"] = KeyCode.RightShift,
            ["left ctrl"] = KeyCode.LeftControl, ["right ctrl"] = KeyCode.RightControl, ["left alt"] = KeyCode.LeftAlt,
        };
        for (char c = 'a'; c <= 'z'; c++) d[c.ToString()] = KeyCode.A + (c - 'a');
        for (int i = 0; i < 10; i++) d[i.ToString()] = KeyCode.Alpha0 + i;
        for (int i = 0; i < 3; i++) d["mouse " + i] = KeyCode.Mouse0 + i;
        return d;
    }

    public static KeyCode? ParseKey(string name) {
        name = name?.Trim();
        if (string.IsNullOrEmpty(name)) return null;
        if (keyNames.TryGetValue(name, out var k)) return k;
        if (char.IsLetter(name[0]) && !name.Contains(',') && Enum.TryParse(name, true, out k) && Enum.IsDefined(k)) return k;
        return null;
    }

    public static List<GameObject> SceneObjects => Live(false);

    public static GameObject Find(string name) => Live(false).Find(g => g.name == name);

    public static void Wait(float seconds) {
        int n = (int)Math.Round(seconds * 60.0, MidpointRounding.AwayFromZero);
        for (int i = 0; i < n; i++) Step();
    }

    public static void Reset() {
        foreach (var g in objects) Kill(g);
        objects.Clear(); coroutines.Clear(); pendingDestroys.Clear(); scenes.Clear(); contacts.Clear();
        held.Clear(); prev.Clear(); Errors.Clear();
        pendingLoad = null;
        activeScene = "";
        building = Time.frames = 0;
        accumulator = Time.t = Time.ut = 0;
        Time.udt = Time.dt = 1f / 60f;
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;
        MousePosition = Vector3.zero;
        Random.InitState(0);
    }

    internal static void RequestLoad(string name) {
        if (!scenes.ContainsKey(name)) throw new ArgumentException($"Scene '{name}' is not registered (Host.RegisterScene).");
        if (inFrame) pendingLoad = name;
        else Load(name);
    }

    static void Load(string name) {
        foreach (var g in objects) if (g.IsScene) Kill(g);
        objects.RemoveAll(g => g.destroyed);
        coroutines.RemoveAll(c => !c.owner);
        pendingDestroys.RemoveAll(p => !p.obj);
        contacts.Clear();
        activeScene = name;
        Build(scenes[name]);
    }

    static void Kill(GameObject g) {
        g.destroyed = true;
        foreach (var c in g.comps) c.destroyed = true;
    }

    public static void Step() {
        if (inFrame) throw new InvalidOperationException("Host.Step was called inside a frame.");
        inFrame = true;
        try {
            Time.frames++;
            // Every frame advances exactly 1/60 second of unscaled time however long it really
            // takes, unlike Unity, which measures the real time between frames; this is what lets
            // Wait turn seconds into a fixed count of steps.
            Time.udt = 1f / 60f;
            Time.dt = Time.udt * Time.timeScale;
            Time.t += Time.dt;
            Time.ut += Time.udt;
            RunStarts();
            if (Time.fixedDeltaTime > 0) {
                accumulator += Time.dt;
                for (int n = 0; n < 8 && accumulator + 1e-6 >= Time.fixedDeltaTime; n++) {
                    accumulator -= Time.fixedDeltaTime;
                    Time.inFixed = true;
                    try {
                        Message("FixedUpdate");
                        Physics();
                    } finally {
                        Time.inFixed = false;
                    }
                }
                accumulator = Math.Min(accumulator, 8.0 * Time.fixedDeltaTime);
            }
            RunStarts();
            Message("Update");
            Message("LateUpdate");
            // Coroutines resume here after LateUpdate, whereas Unity resumes those waiting on
            // yield null or WaitForSeconds after Update and before LateUpdate, so a LateUpdate
            // sees coroutine changes one frame later than in the engine.
            RunCoroutines();
            foreach (var g in Live(true))
                foreach (var c in g.comps)
                    if (c is TMPro.TextMeshProUGUI text && text.enabled) text.ForceMeshUpdate();
            RunDestroys();
            var load = pendingLoad;
            pendingLoad = null;
            if (load != null) Load(load);
            prev.Clear();
            prev.UnionWith(held);
        } finally {
            inFrame = false;
        }
    }

    internal static List<GameObject> Live(bool activeOnly) =>
        objects.FindAll(g => !g.destroyed && g.IsScene && (!activeOnly || g.activeInHierarchy));

    static List<MonoBehaviour> Scripts(bool started) {
        var r = new List<MonoBehaviour>();
        foreach (var g in Live(true))
            foreach (var c in g.comps)
                if (c is MonoBehaviour m && m.onEnabled && m.started == started) r.Add(m);
        return r;
    }

    static void Message(string msg) {
        foreach (var m in Scripts(true))
            if (!m.destroyed && m.onEnabled) Call(m, msg);
    }

    static void RunStarts() {
        for (int pass = 0; pass < 16; pass++) {
            var list = Scripts(false);
            if (list.Count == 0) return;
            foreach (var m in list) {
                if (m.destroyed || !m.onEnabled || m.started) continue;
                m.started = true;
                Call(m, "Start");
            }
        }
    }

    internal static void Sync(MonoBehaviour b) {
        if (b.destroyed) return;
        var g = b.gameObject;
        bool live = g.activeInHierarchy && g.IsScene;
        if (!b.awoken) {
            if (!live || building > 0) return;
            b.awoken = true;
            Call(b, "Awake");
            if (b.destroyed) return;
            live = g.activeInHierarchy && g.IsScene;
        }
        if (!live) foreach (var c in coroutines) if (ReferenceEquals(c.owner, b)) c.done = true;
        if (live && b.on == b.onEnabled) return;
        if (live && b.on) {
            b.onEnabled = true;
            Call(b, "OnEnable");
        } else {
            Disable(b);
        }
    }

    static void Disable(MonoBehaviour m) {
        if (!m.onEnabled) return;
        m.onEnabled = false;
        Call(m, "OnDisable");
    }

    internal static void Refresh(GameObject g) {
        foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour m) Sync(m);
        foreach (var k in g.transform.kids.ToArray()) Refresh(k.gameObject);
    }

    static readonly Dictionary<(Type, string), MethodInfo> msgCache = new();

    /// <summary>
    /// Only parameterless methods are found, plus one-parameter methods whose name ends in 2D.
    /// Unity also calls messages that take an argument, such as OnCollisionEnter(Collision) or
    /// OnApplicationPause(bool), so such methods never run in this stub.
    /// </summary>
    internal static MethodInfo Msg(Type t, string name) {
        if (msgCache.TryGetValue((t, name), out var m)) return m;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (var b = t; m == null && b != null && b != typeof(MonoBehaviour) && b != typeof(ScriptableObject) && b != typeof(Object); b = b.BaseType)
            m = Array.Find(b.GetMethods(flags), mi => mi.Name == name && !mi.ContainsGenericParameters
                && (mi.GetParameters().Length == 0 || mi.GetParameters().Length == 1 && name.EndsWith("2D")));
        return msgCache[(t, name)] = m;
    }

    internal static void Call(Object target, string name, object arg = null) {
        var m = Msg(target.GetType(), name);
        if (m == null) return;
        try {
            var r = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 1 ? new[] { arg } : null, null);
            if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
        } catch (Exception e) {
            Report(e, target, name);
        }
    }

    static void Report(Exception e, Object target, string where) {
        var text = $"{e.GetType().FullName}: {e.Message} (in {target?.GetType().Name}.{where})\n{e.StackTrace}";
        Console.Error.WriteLine(text);
        Errors.Add(text);
    }

    internal static Coroutine StartCo(MonoBehaviour owner, IEnumerator routine) {
        if (!owner.gameObject.activeInHierarchy) {
            Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
            return null;
        }
        var c = new Coroutine { owner = owner };
        c.stack.Push(routine ?? throw new ArgumentNullException(nameof(routine)));
        coroutines.Add(c);
        Advance(c);
        return c;
    }

    static void Advance(Coroutine c) {
        while (c.stack.Count > 0) {
            var top = c.stack.Peek();
            try {
                if (!top.MoveNext()) {
                    c.stack.Pop();
                    continue;
                }
            } catch (Exception e) {
                Report(e, c.owner, "coroutine");
                break;
            }
            c.frame = Time.frames;
            c.wake = Time.t;
            c.waitFor = top.Current as Coroutine;
            if (top.Current is IEnumerator nested) c.stack.Push(nested);
            else {
                if (top.Current is WaitForSeconds w) c.wake += w.seconds;
                return;
            }
        }
        c.done = true;
    }

    static void RunCoroutines() {
        foreach (var c in coroutines.ToArray()) {
            if (!c.owner || !c.owner.gameObject.activeInHierarchy) c.done = true;
            if (c.done || Time.frames <= c.frame || Time.t + 1e-6 < c.wake || (c.waitFor != null && !c.waitFor.done)) continue;
            Advance(c);
        }
        coroutines.RemoveAll(c => c.done);
    }

    static void RunDestroys() {
        for (int pass = 0; pass < 8; pass++) {
            var due = pendingDestroys.FindAll(p => p.due <= Time.t + 1e-6);
            if (due.Count == 0) return;
            pendingDestroys.RemoveAll(p => p.due <= Time.t + 1e-6);
            foreach (var p in due) DestroyNow(p.obj);
        }
    }

    internal static void DestroyNow(Object o) {
        if (!o) return;
        if (o is Transform) {
            Debug.LogError("Can't destroy Transform component; destroy the GameObject instead.");
        } else if (o is GameObject g) {
            var all = new List<GameObject>();
            Subtree(g, all);
            var scripts = all.ConvertAll(x => x.GetComponents<MonoBehaviour>());
            foreach (var list in scripts) foreach (var m in list) Disable(m);
            foreach (var list in scripts) foreach (var m in list) if (m.awoken && !m.destroyed) Call(m, "OnDestroy");
            g.transform.par?.kids.RemoveAll(k => ReferenceEquals(k, g.transform));
            foreach (var x in all) Kill(x);
            objects.RemoveAll(x => x.destroyed);
        } else if (o is Component comp) {
            if (comp is MonoBehaviour m) {
                Disable(m);
                if (m.awoken) Call(m, "OnDestroy");
            }
            comp.destroyed = true;
            comp.gameObject.comps.RemoveAll(x => ReferenceEquals(x, comp));
        } else {
            if (o is ScriptableObject s && s.awoken) {
                Call(s, "OnDisable");
                Call(s, "OnDestroy");
            }
            o.destroyed = true;
        }
    }

    static void Subtree(GameObject g, List<GameObject> all) {
        all.Add(g);
        foreach (var k in g.transform.kids) Subtree(k.gameObject, all);
    }
}

public static class Time {
    internal static double t, ut;
    internal static float udt = 1f / 60f, dt = 1f / 60f;
    internal static int frames;
    internal static bool inFixed;
    public static float deltaTime => inFixed ? fixedDeltaTime : dt;
    public static float unscaledDeltaTime => udt;
    public static float fixedDeltaTime { get; set; } = 0.02f;
    public static float timeScale { get; set; } = 1f;
    public static float time => (float)t;
}

public static class Input {
    /// <summary>
    /// Only these five button names exist and any other name throws. Unity takes its buttons from
    /// the Input Manager, whose defaults include more names, such as Fire3.
    /// </summary>
    static readonly Dictionary<string, KeyCode[]> buttons = new() {
        ["Fire1"] = new[] { KeyCode.LeftControl, KeyCode.Mouse0 }, ["Fire2"] = new[] { KeyCode.LeftAlt, KeyCode.Mouse1 },
        ["Jump"] = new[] { KeyCode.Space }, ["Cancel"] = new[] { KeyCode.Escape }, ["Submit"] = new[] { KeyCode.Return },
    };

    public static Vector3 mousePosition => Host.MousePosition;
    public static bool GetKey(KeyCode key) => Host.held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => Host.held.Contains(key) && !Host.prev.Contains(key);
    public static bool GetKeyUp(KeyCode key) => !Host.held.Contains(key) && Host.prev.Contains(key);
    public static bool GetKey(string name) => GetKey(Key(name));
    public static bool GetKeyDown(string name) => GetKeyDown(Key(name));
    public static bool GetKeyUp(string name) => GetKeyUp(Key(name));
    public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
    public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
    public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
    public static bool GetButton(string name) => Any(name, Host.held);
    public static bool GetButtonDown(string name) => Any(name, Host.held) && !Any(name, Host.prev);
    public static bool GetButtonUp(string name) => !Any(name, Host.held) && Any(name, Host.prev);

    /// <summary>
    /// Each axis jumps straight to -1, 0 or 1 with no smoothing, so it behaves like Unity's
    /// GetAxisRaw. Unity's GetAxis eases toward the target value over several frames.
    /// </summary>
    public static float GetAxis(string name) {
        if (name == "Horizontal") return Axis(KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow);
        if (name == "Vertical") return Axis(KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow);
        throw new ArgumentException($"Input Axis {name} is not setup.");
    }

    static float Axis(KeyCode p1, KeyCode p2, KeyCode n1, KeyCode n2) =>
        (GetKey(p1) || GetKey(p2) ? 1f : 0f) - (GetKey(n1) || GetKey(n2) ? 1f : 0f);

    static KeyCode Key(string name) => Host.ParseKey(name) ?? throw new ArgumentException($"Input Key named: {name} is unknown");

    static bool Any(string button, HashSet<KeyCode> keys) {
        if (!buttons.TryGetValue(button, out var list)) throw new ArgumentException($"Input Button {button} is not setup.");
        return Array.Exists(list, keys.Contains);
    }
}

/// <summary>
/// Only a subset of Unity's keys is defined, with the same numbers Unity gives them. Names for
/// other keys fail in ParseKey and in Input's string overloads.
/// </summary>
public enum KeyCode {
    None = 0, Tab = 9, Return = 13, Escape = 27, Space = 32,
    Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    UpArrow = 273, DownArrow, RightArrow, LeftArrow,
    RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
    Mouse0 = 323, Mouse1, Mouse2,
}

public static class Resources {
    /// <summary>
    /// Returns only assets passed to Host.RegisterResource, in the order they were registered, and
    /// skips destroyed ones. Nothing is ever loaded from a Resources folder on disk, as Unity would
    /// do.
    /// </summary>
    public static T[] LoadAll<T>(string path) where T : Object {
        path = path.Trim('/');
        var r = new List<T>();
        foreach (var (p, a) in Host.resources)
            if ((path == "" || p == path || p.StartsWith(path + "/")) && a is T t && t) r.Add(t);
        return r.ToArray();
    }
}

public static class Application {
    public static string persistentDataPath => Directory.CreateDirectory(Host.PersistentDataPath).FullName;
}

/// <summary>
/// Every message goes to standard error only, with no context object and no stack trace for Log,
/// LogWarning and LogError. None of these calls adds to Host.Errors.
/// </summary>
public static class Debug {
    public static void Log(object message) => Console.Error.WriteLine(message);
    public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
    public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
}

/// <summary>
/// System.Text.Json writes only public fields here, so private fields marked SerializeField are
/// left out, where Unity's JsonUtility writes them. It also handles dictionaries and top-level
/// arrays, which Unity's JsonUtility does not serialize.
/// </summary>
public static class JsonUtility {
    static readonly JsonSerializerOptions plain = Options(false), pretty = Options(true);

    static JsonSerializerOptions Options(bool indent) => new() {
        IncludeFields = true, WriteIndented = indent,
        TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } },
    };

    static void FieldsOnly(JsonTypeInfo info) {
        if (info.Kind != JsonTypeInfoKind.Object) return;
        for (int i = info.Properties.Count - 1; i >= 0; i--) {
            var p = info.Properties[i].AttributeProvider;
            if (p is PropertyInfo || p is FieldInfo f && f.IsDefined(typeof(NonSerializedAttribute), false)) info.Properties.RemoveAt(i);
        }
    }

    public static string ToJson(object obj, bool prettyPrint = false) =>
        obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : plain);

    public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, plain);
}
