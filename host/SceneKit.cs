using System;
using I2.Loc;
using MoonscarsUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// What a scene file holds, written out in code: UI objects placed in their parent's rectangle,
    /// texts, buttons and hints. Each object is parented before its components are added, so a
    /// child of a prefab belongs to the prefab before anything on it could wake up.
    /// </summary>
    internal static class SceneKit
    {
        public const float RowWidth = 300f;
        public const float RowHeight = 30f;

        /// <summary>
        /// A UI object under parent with its pivot at (x, y) and a RowWidth x RowHeight rectangle,
        /// so that automatic navigation finds its neighbours by position.
        /// </summary>
        public static GameObject Ui(string name, Transform parent, float x, float y, params Type[] components)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            RectTransform rect = (RectTransform)go.transform;
            rect.sizeDelta = new Vector2(RowWidth, RowHeight);
            rect.anchoredPosition = new Vector2(x, y);
            foreach (Type type in components)
            {
                go.AddComponent(type);
            }
            return go;
        }

        public static TextMeshProUGUI Text(string name, Transform parent, float x, float y, string text)
        {
            TextMeshProUGUI tmp = Ui(name, parent, x, y, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            tmp.text = text;
            return tmp;
        }

        /// <summary>
        /// A text whose Localize component writes the term's translation over the given text.
        /// </summary>
        public static TextMeshProUGUI LocalizedText(string name, Transform parent, float x, float y, string term, string text)
        {
            TextMeshProUGUI tmp = Text(name, parent, x, y, text);
            tmp.gameObject.AddComponent<Localize>().mTerm = term;
            return tmp;
        }

        /// <summary>
        /// A button with its label as a child; a label with a term is localized.
        /// </summary>
        public static ButtonExpanded Button(string name, Transform parent, float x, float y, string label, string term = null)
        {
            ButtonExpanded button = Ui(name, parent, x, y, typeof(Image), typeof(ButtonExpanded)).GetComponent<ButtonExpanded>();
            if (term != null)
            {
                LocalizedText("Label", button.transform, 0f, 0f, term, label);
            }
            else
            {
                Text("Label", button.transform, 0f, 0f, label);
            }
            return button;
        }

        /// <summary>
        /// A key hint: an inactive object with a text whose inline key sprites follow the platform.
        /// </summary>
        public static GameObject Hint(string name, Transform parent, float x, float y, string text)
        {
            TextMeshProUGUI tmp = Text(name, parent, x, y, text);
            TextSpritesPlatformSpecific sprites = tmp.gameObject.AddComponent<TextSpritesPlatformSpecific>();
            Set(sprites, "_text", tmp);
            tmp.gameObject.SetActive(false);
            return tmp.gameObject;
        }

        /// <summary>
        /// A serialized field, set as the engine's serializer sets it from scene data.
        /// </summary>
        public static void Set(object target, string field, object value)
        {
            UnityEngine.StandIn.Engine.SetField(target, field, value);
        }

        /// <summary>
        /// Missing art: a blank sprite that carries the name the art would have.
        /// </summary>
        public static Sprite Placeholder(string name)
        {
            Sprite sprite = new Sprite();
            sprite.name = name;
            return sprite;
        }
    }
}
