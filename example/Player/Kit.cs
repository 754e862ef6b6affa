using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    /// <summary>Small helpers with which the scene builders make objects, as a scene's wiring would.</summary>
    public static class Kit
    {
        public static GameObject Obj(string name, Transform parent = null)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        public static T Add<T>(string name, Transform parent = null) where T : Component
        {
            return Obj(name, parent).AddComponent<T>();
        }

        public static GameObject UiObj(string name, Transform parent)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        public static Canvas Canvas(string name, Transform parent = null)
        {
            Canvas canvas = UiObj(name, parent).AddComponent<Canvas>();
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920, 1080);
            return canvas;
        }

        public static Text Label(string name, Transform parent, string text = "")
        {
            Text label = UiObj(name, parent).AddComponent<Text>();
            label.text = text;
            return label;
        }

        public static Image Image(string name, Transform parent)
        {
            return UiObj(name, parent).AddComponent<Image>();
        }

        /// <summary>A bar or dial: an image that the code fills in part (Image.fillAmount), empty until it does.</summary>
        public static Image Fill(string name, Transform parent)
        {
            Image image = Image(name, parent);
            image.type = UnityEngine.UI.Image.Type.Filled;
            image.fillAmount = 0f;
            return image;
        }

        public static Button Button(string name, Transform parent, string caption, UnityAction onClick = null)
        {
            GameObject go = UiObj(name, parent);
            go.AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            Label("Text", go.transform, caption);
            if (onClick != null)
            {
                button.onClick.AddListener(onClick);
            }
            return button;
        }

        public static Toggle Toggle(string name, Transform parent, string caption, bool isOn = false)
        {
            GameObject go = UiObj(name, parent);
            Toggle toggle = go.AddComponent<Toggle>();
            toggle.isOn = isOn;
            Label("Label", go.transform, caption);
            return toggle;
        }

        public static Slider Slider(string name, Transform parent, float min, float max)
        {
            Slider slider = UiObj(name, parent).AddComponent<Slider>();
            slider.minValue = min;
            slider.maxValue = max;
            return slider;
        }

        public static InputField Input(string name, Transform parent)
        {
            GameObject go = UiObj(name, parent);
            InputField field = go.AddComponent<InputField>();
            EngineHost.Wire(field, "m_TextComponent", Label("Text", go.transform));
            return field;
        }

        /// <summary>A window, closed until something opens it.</summary>
        public static GameObject Panel(string name, Transform parent)
        {
            GameObject go = UiObj(name, parent);
            go.SetActive(false);
            return go;
        }

        /// <summary>A toggle on the screen that opens and closes the window.</summary>
        public static Toggle Opener(string name, Transform parent, string caption, GameObject window)
        {
            Toggle toggle = Toggle(name, parent, caption);
            toggle.onValueChanged.AddListener(window.SetActive);
            return toggle;
        }

        /// <summary>The window's item of the escape menu, tied to its object: Escape closes it.</summary>
        public static EscapeMenuItem TiedItem(GameObject window)
        {
            return Wire(window.AddComponent<EscapeMenuItem>(), "tieToGameObject", true);
        }

        /// <summary>
        /// Adds a window to the scene's windows on the right, of which one shows at a time; the first
        /// one added makes the RightWindows beside it.
        /// </summary>
        public static RightWindows RightWindow(EscapeMenuItem window)
        {
            RightWindows windows = UnityEngine.Object.FindObjectOfType<RightWindows>(true) ?? Add<RightWindows>("RightWindows", window.transform.parent);
            EscapeMenuItem[] held = (EscapeMenuItem[])EngineHost.Read(windows, "windows") ?? new EscapeMenuItem[0];
            Wire(windows, "windows", held.Concat(new[] { window }).ToArray());
            return windows;
        }

        /// <summary>Binds a keyboard action (a name of Startup.SetupInput) to a call, in the scene's Hotkeys object.</summary>
        public static void Bind(string action, UnityAction call)
        {
            Hotkeys hotkeys = UnityEngine.Object.FindObjectOfType<Hotkeys>();
            Hotkeys.Binding binding = new Hotkeys.Binding { action = action, onPress = new UnityEvent() };
            binding.onPress.AddListener(call);
            hotkeys.bindings = hotkeys.bindings.Concat(new[] { binding }).ToArray();
        }

        /// <summary>Sets a field as the scene's wiring would, whatever its access.</summary>
        public static T Wire<T>(T target, string field, object value)
        {
            EngineHost.Wire(target, field, value);
            return target;
        }

        /// <summary>A blank placeholder for art.</summary>
        public static Sprite Blank(string name)
        {
            Sprite sprite = Sprite.Create(Texture2D.whiteTexture, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        // The engine's parts that a scene holds as plain children of the object that uses them.
        private static readonly Type[] partTypes =
        {
            typeof(Text), typeof(Image), typeof(RawImage), typeof(Button), typeof(Toggle), typeof(Slider), typeof(Scrollbar),
            typeof(ScrollRect), typeof(InputField), typeof(Dropdown), typeof(CanvasGroup), typeof(Canvas), typeof(ToggleGroup),
            typeof(Animator), typeof(AudioSource), typeof(ParticleSystem), typeof(MeshRenderer), typeof(SkinnedMeshRenderer),
            typeof(LineRenderer), typeof(SpriteRenderer), typeof(TextMesh), typeof(Light), typeof(RectTransform), typeof(Transform)
        };

        // The images of the game's classes that the code fills in part (their fillAmount), by class and
        // field: a scene holds them as filled images.
        private static readonly HashSet<string> fillFields = new HashSet<string>
        {
            "ProgressBar.fill", "ProgressBarAnimation.fill", "CalendarProgressionSystem.calendarYearMeter",
            "CalendarProgressionSystem.calendarYearMeterDiscoPanel", "DiplomacyPopup._warInclinationMeter",
            "DiplomacyPopup._allianceInclinationMeter", "BuildProjectMeters.metalMeter", "BuildProjectMeters.gemsMeter",
            "BuildProjectMeters.goldMeter", "BuildProjectMeters.obsidianMeter", "SelectExpertisePage.expertiseProgressMeter",
            "SelectChildPage.fill", "SelectMonumentPage._timingMeter", "SelectAnimalPage.hungerFill"
        };

        // The game's small UI parts that a scene holds under the object that uses them.
        private static readonly HashSet<Type> widgetTypes = new HashSet<Type>
        {
            typeof(CanvasGroupController), typeof(ProgressBar), typeof(ProgressBarAnimation), typeof(LocalizedTooltip),
            typeof(EscapeMenuItem), typeof(BulletinMessageUI), typeof(NeedsPreview), typeof(LikePreview), typeof(TimeMapController),
            typeof(TimeMapGUI), typeof(SpiralChunks), typeof(ChroniclerAnimator), typeof(ChroniclerSpeechBubble), typeof(LikeCitiesPopup), typeof(CommandmentBalloon), typeof(FollowerFrustrationUI), typeof(Notifier)
        };

        /// <summary>
        /// Wires what the scene's objects leave unset, as a scene would hold it: each serialized
        /// reference to an engine part or a plain GameObject gets a child object of its own, a
        /// reference to one of the game's components points at the one the object or the scene
        /// holds (or a child for the small UI parts), assets come from Assets, and art is a blank
        /// placeholder. Prefab references are left to the builders.
        /// </summary>
        public static void AutoWire(GameObject root)
        {
            foreach (Component component in root.GetComponentsInChildren<Component>(true))
            {
                if (component is MonoBehaviour && component.GetType().Assembly == typeof(Values).Assembly)
                {
                    AutoWire((MonoBehaviour)component, 0);
                }
            }
        }

        private static void AutoWire(MonoBehaviour target, int depth)
        {
            Assets.Apply(target, target.GetType().Name);
            Assets.Placeholders(target);
            WireFields(target, target.GetType(), target, depth);
        }

        // Wires the unset references of an object, or of the plain data (a serializable struct or
        // class) that a component holds, which is written back.
        private static void WireFields(object holder, Type type, MonoBehaviour owner, int depth)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
                        || field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    Type fieldType = field.FieldType;
                    if (typeof(UnityEngine.Object).IsAssignableFrom(fieldType))
                    {
                        if ((field.GetValue(holder) as UnityEngine.Object) == null)
                        {
                            object value = WireValue(owner, field, depth);
                            if (value != null)
                            {
                                field.SetValue(holder, value);
                            }
                        }
                    }
                    else if (depth < 2 && fieldType.IsDefined(typeof(SerializableAttribute), false) && !fieldType.IsEnum && !fieldType.IsPrimitive
                        && fieldType.Assembly == typeof(Values).Assembly && !fieldType.IsAbstract)
                    {
                        object data = field.GetValue(holder) ?? Activator.CreateInstance(fieldType, true);
                        WireFields(data, fieldType, owner, depth + 1);
                        field.SetValue(holder, data);
                    }
                }
            }
        }

        private static object WireValue(MonoBehaviour target, FieldInfo field, int depth)
        {
            Type type = field.FieldType;
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                return typeof(Assets).GetMethod("Get").MakeGenericMethod(type).Invoke(null, null);
            }
            if (field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // A prefab that nothing else describes: a blank object, with the component that the
                // reference asks for.
                if (type == typeof(GameObject))
                {
                    // A prefab named after one of the game's components ("tweenedNotificationPrefab")
                    // holds that component, as the code that spawns it expects.
                    string typeName = char.ToUpperInvariant(field.Name[0]) + field.Name.Substring(1).Replace("Prefab", "").Replace("prefab", "");
                    Type component = typeof(Values).Assembly.GetType(typeName);
                    return component != null && typeof(Component).IsAssignableFrom(component) && !component.IsAbstract && depth < 4
                        ? Prefabs.Plain(typeName + " prefab", component) : Prefabs.Plain(field.Name);
                }
                return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && depth < 4
                    ? Prefabs.Plain(type.Name + " prefab", type).GetComponent(type) : null;
            }
            bool ui = target.transform is RectTransform;
            if (type == typeof(GameObject))
            {
                return (ui ? UiObj(field.Name, target.transform) : Obj(field.Name, target.transform));
            }
            if (type == typeof(Graphic) || type == typeof(MaskableGraphic))
            {
                return UiObj(field.Name, target.transform).AddComponent<Image>();
            }
            if (type == typeof(Image) && fillFields.Contains(field.DeclaringType.Name + "." + field.Name))
            {
                return Fill(field.Name, target.transform);
            }
            if (partTypes.Contains(type))
            {
                if (type == typeof(Transform) || type == typeof(RectTransform))
                {
                    return (ui || type == typeof(RectTransform) ? UiObj(field.Name, target.transform) : Obj(field.Name, target.transform)).transform;
                }
                GameObject part = ui || typeof(Graphic).IsAssignableFrom(type) || typeof(Selectable).IsAssignableFrom(type)
                    ? UiObj(field.Name, target.transform) : Obj(field.Name, target.transform);
                if (type == typeof(MeshRenderer))
                {
                    // A mesh renderer draws the mesh of the filter beside it.
                    part.AddComponent<MeshFilter>();
                }
                return part.AddComponent(type);
            }
            if (typeof(MonoBehaviour).IsAssignableFrom(type))
            {
                Component existing = target.GetComponent(type)
                    ?? (target.gameObject.scene.IsValid() ? UnityEngine.Object.FindObjectOfType(type) as Component : null);
                if (existing != null)
                {
                    return existing;
                }
                if (widgetTypes.Contains(type) && depth < 3)
                {
                    GameObject child = ui ? UiObj(field.Name, target.transform) : Obj(field.Name, target.transform);
                    MonoBehaviour widget = (MonoBehaviour)child.AddComponent(type);
                    AutoWire(widget, depth + 1);
                    return widget;
                }
            }
            return null;
        }
    }
}
