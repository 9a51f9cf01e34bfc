using System;
using System.Collections.Generic;
using System.Reflection;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Scene;
using Game.Scene.SubScene;
using TitanConsole;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// What the levels hold, as Unity would load them: each level's main scene with its sub-scenes as children; init
    /// also holds SceneGlobal, the console and the tagged cameras. The serialized references the level would fill get
    /// blank placeholders: a child object with the component type the field asks for (a panel with the UIPanel on its
    /// root), its own references filled the same way; arrays and lists are empty, as the engine leaves them.
    /// </summary>
    public static class Levels
    {
        private const BindingFlags Fields =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<string, Type[]> _scenes = new Dictionary<string, Type[]>
        {
            { SceneNameDefine.MAIN_SCENE_INIT, new[] { typeof(SceneInit) } },
            { SceneNameDefine.MAIN_SCENE_PRELOGIN, new[] { typeof(ScenePrelogin) } },
            {
                SceneNameDefine.MAIN_SCENE_LOGIN,
                new[] { typeof(SceneLogin), typeof(SubSceneDownload), typeof(SubSceneAvg), typeof(SubScenePrologue) }
            },
            {
                SceneNameDefine.MAIN_SCENE_HOME, new[]
                {
                    typeof(SceneHome), typeof(SubSceneStartMenu), typeof(SubSceneSchedule), typeof(SubSceneAssist),
                    typeof(SubSceneCharInfo), typeof(SubSceneBackpack), typeof(SubSceneDressingRoom), typeof(SubSceneMall),
                    typeof(SubSceneBilling), typeof(SubSceneVip), typeof(SubSceneFriend), typeof(SubSceneMailbox),
                    typeof(SubSceneRedeemCode), typeof(SubSceneCharCardsReview), typeof(SubSceneAchievement),
                    typeof(SubSceneVolume), typeof(SubSceneAlbum), typeof(SubSceneCommercial), typeof(SubSceneJob),
                    typeof(SubScenePoke), typeof(SubSceneChatroom), typeof(SubSceneAvg),
                }
            },
            {
                SceneNameDefine.MAIN_SCENE_ROUTINE, new[]
                {
                    typeof(SceneRoutine), typeof(SubSceneEdu), typeof(SubSceneMap), typeof(SubSceneBattle),
                    typeof(SubSceneInteraction), typeof(SubSceneCompetition), typeof(SubSceneStore), typeof(SubSceneAvg),
                }
            },
            { SceneNameDefine.MAIN_SCENE_FINALE, new[] { typeof(SceneFinale), typeof(SubSceneAvg) } },
        };

        /// <summary>The handler of EngineHost.LevelLoading: builds the level's root objects.</summary>
        public static void Build(string level)
        {
            Type[] scenes;
            if (!_scenes.TryGetValue(level, out scenes))
            {
                Debug.LogError("No level named '" + level + "'");
                return;
            }
            Debug.Log("Level '" + level + "'");
            List<GameObject> roots = new List<GameObject>();
            if (level == SceneNameDefine.MAIN_SCENE_INIT)
            {
                roots.Add(Global());
                roots.Add(ConsoleRoot());
            }
            roots.Add(MainScene(scenes));
            foreach (GameObject root in roots)
            {
                root.SetActive(true);
            }
        }

        /// <summary>Init's SceneGlobal root with its cameras, built inactive as Build builds it.</summary>
        public static GameObject Global()
        {
            GameObject root = Root("SceneGlobal");
            MarkMain(root.AddComponent<SceneGlobal>());
            Child(root, "UIAnchor").AddComponent<UIAnchor>();
            foreach (string tag in new[] { "MainCamera", "UIMainCam", "SystemCam" })
            {
                Child(root, tag).AddComponent<Camera>().gameObject.tag = tag;
            }
            FillAll(root);
            return root;
        }

        /// <summary>Init's console root, built inactive as Build builds it: the console, and its view with the input field
        /// and the text list; the input's submit hands the line to the view.</summary>
        public static GameObject ConsoleRoot()
        {
            GameObject root = Root("Console");
            GameObject ui = Child(root, "ConsoleUI");
            ConsoleNGUI view = ui.AddComponent<ConsoleNGUI>();
            root.AddComponent<TitanConsole.Console>();
            root.AddComponent<ConsoleUIBinding>().consoleGameObject = ui;
            FillAll(root);
            EventDelegate.Add(view.input.onSubmit, view.OnInput);
            return root;
        }

        /// <summary>The main scene on the root, each sub-scene on a child of its own.</summary>
        private static GameObject MainScene(Type[] scenes)
        {
            GameObject root = Root(scenes[0].Name);
            MarkMain((SceneBase)root.AddComponent(scenes[0]));
            for (int i = 1; i < scenes.Length; i++)
            {
                Child(root, scenes[i].Name).AddComponent(scenes[i]);
            }
            SceneLogin login = root.GetComponent<SceneLogin>();
            if (login != null)
            {
                // The server picker is a block of its own that the scene hides and shows.
                typeof(SceneLogin).GetField("_serverPopup", Fields)
                    .SetValue(login, Child(Child(root, "ServerBlock"), "_serverPopup").AddComponent<UIPopupList>());
            }
            FillAll(root);
            return root;
        }

        /// <summary>A root object built inactive, so that no script wakes before its references are in place.</summary>
        private static GameObject Root(string name)
        {
            GameObject root = new GameObject(name);
            root.SetActive(false);
            return root;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.parent = parent.transform;
            return child;
        }

        private static void MarkMain(SceneBase scene)
        {
            typeof(SceneBase).GetField("_type", Fields).SetValue(scene, SceneType.Main);
        }

        private static void FillAll(GameObject root)
        {
            foreach (MonoBehaviour script in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                Fill(script, script.gameObject);
            }
        }

        /// <summary>Fills the serialized fields the engine would never leave null; placeholder objects go under owner.</summary>
        private static void Fill(object target, GameObject owner)
        {
            for (Type t = target.GetType(); t != typeof(MonoBehaviour) && t != typeof(Object) && t != typeof(object);
                t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(Fields))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false)
                        || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false)) || field.GetValue(target) != null)
                    {
                        continue;
                    }
                    Type type = field.FieldType;
                    object value;
                    if (type == typeof(string))
                    {
                        value = string.Empty;
                    }
                    else if (type.IsArray)
                    {
                        value = Array.CreateInstance(type.GetElementType(), 0);
                    }
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        value = Activator.CreateInstance(type);
                    }
                    else if (type == typeof(GameObject) || type == typeof(Transform))
                    {
                        GameObject placeholder = Child(owner, field.Name);
                        value = type == typeof(GameObject) ? (object)placeholder : placeholder.transform;
                    }
                    else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                    {
                        value = Child(owner, field.Name).AddComponent(type);
                        if (value is PanelBase)
                        {
                            // A panel's root holds its UIPanel, as the panel's prefab does.
                            ((Component)value).gameObject.AddComponent<UIPanel>();
                        }
                        Fill(value, ((Component)value).gameObject);
                    }
                    else if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract)
                    {
                        value = Activator.CreateInstance(type, true);
                        Fill(value, owner);
                    }
                    else
                    {
                        continue;
                    }
                    field.SetValue(target, value);
                }
            }
        }
    }
}
