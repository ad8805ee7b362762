// Stand-in written for this project: plays the part of Unity's UI, events, TextMesh Pro and post-processing helpers so the game's scripts build and run outside the engine. It is not Unity.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent {
        [NonSerialized] readonly List<UnityAction> calls = new();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> {
        [NonSerialized] readonly List<UnityAction<T0>> calls = new();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.UI {
    public class Text : Behaviour {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Behaviour {
        public Color color = Color.white;
        float fill = 1f;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        public Sprite sprite;
    }

    public class Button : Behaviour {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new();
    }

    public class Shadow : Behaviour {
        public Color effectColor = new(0f, 0f, 0f, 0.5f);
    }

    public class Slider : Behaviour {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public float minValue = 0f, maxValue = 1f;
        public SliderEvent onValueChanged = new();
        [SerializeField] float m_Value;

        public float value {
            get => m_Value;
            set {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}

namespace UnityEngine.EventSystems {
    public interface IPointerEnterHandler {
        void OnPointerEnter(PointerEventData eventData);
    }

    public class PointerEventData {
        public Vector2 position;
    }
}

namespace UnityEngine.PostProcessing {
    public static class GraphicsUtils {
        public static void Destroy(Object obj) {
            if (obj != null) Object.Destroy(obj);
        }
    }
}

namespace TMPro {
    public class TMP_TextInfo {
        public int characterCount;
    }

    public class TextMeshProUGUI : Behaviour {
        static readonly Regex tags = new("<[^<>]*>");
        public string text = "";
        public Color color = Color.white;
        public int maxVisibleCharacters = 99999;
        /// <summary>Counted when the mesh is built: at the end of each frame, or by ForceMeshUpdate.</summary>
        public TMP_TextInfo textInfo { get; } = new TMP_TextInfo();
        /// <summary>
        /// Anything between angle brackets is stripped, including text that TextMesh Pro would not
        /// treat as a tag. For example, "&lt;b&gt;Hi&lt;/b&gt;" counts 2.
        /// </summary>
        public void ForceMeshUpdate() => textInfo.characterCount = tags.Replace(text ?? "", "").Length;
    }
}
