// Stand-in written for this project: plays the part of Unity's audio, animation, rendering, camera and asset types so the game's scripts build and run outside the engine. It is not Unity.
using System.Collections.Generic;

namespace UnityEngine;

public class AudioClip : Object {
    AudioClip() { }
    int samples, frequency;
    public float length => frequency > 0 ? (float)samples / frequency : 0f;

    /// <summary>
    /// The channels and stream arguments are ignored and no sample data is kept, unlike Unity's
    /// clip. The length is still samples over frequency, so 44100 samples at 22050 Hz give 2
    /// seconds.
    /// </summary>
    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
        new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
}

public class AudioSource : Behaviour {
    public AudioClip clip;
    float vol = 1f;
    public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
    public float time;
    public bool loop;
    public bool isPlaying { get; private set; }
    public AudioClip LastOneShot { get; private set; }
    public float LastOneShotVolume { get; private set; }

    public void Play() => isPlaying = true;
    public void Pause() => isPlaying = false;

    public void Stop() {
        isPlaying = false;
        time = 0f;
    }

    /// <summary>
    /// Records the clip and scale and plays nothing, where Unity would play the clip once over
    /// whatever is already playing.
    /// </summary>
    public void PlayOneShot(AudioClip clip, float volumeScale = 1f) {
        LastOneShot = clip;
        LastOneShotVolume = volumeScale;
    }
}

public class Animator : Behaviour {
    public float speed = 1f;
    public string CurrentState { get; private set; }
    public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => CurrentState = stateName;
}

public class Renderer : Component {
    public bool enabled = true;
    Material own;

    public Material material {
        get {
            if (own == null) own = new Material(Shader.Find("Sprites/Default"));
            return own;
        }
        set => own = value;
    }
}

public class SpriteRenderer : Renderer {
    public Sprite sprite;
    public Color color = Color.white;
}

public class Sprite : Object {
    public static Sprite Create(string name) => new Sprite { name = name };
}

public class Material : Object {
    readonly Dictionary<int, float> floats = new();
    public Shader shader;

    public Material(Shader shader) { this.shader = shader; }

    public Material(Material source) {
        shader = source.shader;
        name = source.name;
        foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
    }

    public void SetFloat(int nameID, float value) => floats[nameID] = value;
    public void SetFloat(string name, float value) => floats[Shader.PropertyToID(name)] = value;
    public float GetFloat(int nameID) => floats.TryGetValue(nameID, out var v) ? v : 0f;
    public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));

    public IReadOnlyDictionary<string, float> Floats {
        get {
            var d = new Dictionary<string, float>();
            foreach (var kv in floats) d[Shader.names[kv.Key]] = kv.Value;
            return d;
        }
    }
}

public class Shader : Object {
    static readonly Dictionary<string, Shader> known = new();
    static readonly Dictionary<string, int> ids = new();
    internal static readonly Dictionary<int, string> names = new();

    Shader() { }

    static Shader() {
        Add("Sprites/Default");
        Add("GUI/Text Shader");
    }

    internal static void Add(string name) {
        if (!known.ContainsKey(name)) known[name] = new Shader { name = name };
    }

    public static Shader Find(string name) => name != null && known.TryGetValue(name, out var s) ? s : null;

    public static int PropertyToID(string name) {
        if (!ids.TryGetValue(name, out var id)) {
            ids[name] = id = ids.Count + 1;
            names[id] = name;
        }
        return id;
    }
}

[System.Flags]
public enum HideFlags {
    None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
    DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61,
}

public class Camera : Behaviour {
    public float orthographicSize = 5f;

    public static Camera main {
        get {
            foreach (var g in Host.Live(true))
                if (g.tag == "MainCamera")
                    foreach (var c in g.comps)
                        if (c is Camera cam && cam.on) return cam;
            return null;
        }
    }

    /// <summary>
    /// Pixels per world unit for an orthographic view only. The stub ignores camera rotation and
    /// perspective, unlike Unity. A 600-pixel-high screen with size 5 gives 60.
    /// </summary>
    float Ppu => Host.ScreenHeight / (2f * orthographicSize);

    public Vector3 WorldToScreenPoint(Vector3 p) {
        var c = transform.position;
        return new Vector3(Host.ScreenWidth / 2f + (p.x - c.x) * Ppu, Host.ScreenHeight / 2f + (p.y - c.y) * Ppu, p.z - c.z);
    }

    public Vector3 ScreenToWorldPoint(Vector3 s) {
        var c = transform.position;
        return new Vector3(c.x + (s.x - Host.ScreenWidth / 2f) / Ppu, c.y + (s.y - Host.ScreenHeight / 2f) / Ppu, s.z + c.z);
    }
}

public class CanvasGroup : Behaviour {
    public float alpha = 1f;
    public bool interactable = true;
    public bool blocksRaycasts = true;
}

public class ParticleSystem : Component {
    public bool isPlaying { get; private set; }
    public void Play(bool withChildren = true) => isPlaying = true;
    public void Pause(bool withChildren = true) => isPlaying = false;
    public void Stop(bool withChildren = true) => isPlaying = false;
}

public class TextAsset : Object {
    public TextAsset() : this("") { }
    public TextAsset(string text) { this.text = text; }
    public string text { get; }
    public override string ToString() => text;
}
