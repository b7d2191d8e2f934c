// Stand-in for the Unity engine's GameObject: active state, components, lookup by name.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keptOnLoad;
        internal bool isTemplate;
        private bool activeSelfValue = true;
        private Transform transformValue;

        /// <summary>
        /// Unity's layer is a property that rejects values outside 0 to 31; this field takes any
        /// int.
        /// </summary>
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] componentTypes) : this(name, false)
        {
            foreach (Type t in componentTypes)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            transformValue = rect ? new RectTransform() : new Transform();
            transformValue.go = this;
            components.Add(transformValue);
            EngineLoop.Register(this);
        }

        internal void UseRectTransform()
        {
            if (transformValue is RectTransform)
            {
                return;
            }
            RectTransform rect = new RectTransform();
            rect.go = this;
            rect.CopyFrom(transformValue);
            components[0] = rect;
            transformValue = rect;
        }

        public Transform transform
        {
            get { return transformValue; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isTemplate || !activeSelfValue)
                {
                    return false;
                }
                Transform parent = transformValue.parent;
                return parent == null ? EngineLoop.IsInWorld(this) : parent.gameObject.activeInHierarchy;
            }
        }

        public Scene scene
        {
            // Unity returns the scene the object belongs to; this stub always gives the active
            // scene.
            get { return SceneManager.GetActiveScene(); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            if (!wasActive && activeInHierarchy)
            {
                EngineLoop.Activate(this);
            }
            else if (wasActive && !activeInHierarchy)
            {
                EngineLoop.Deactivate(this);
            }
        }

        /// <summary>
        /// Unity reports an error for a tag that is not defined; this stub only compares the
        /// strings.
        /// </summary>
        public bool CompareTag(string other)
        {
            return tag == other;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            // Unity refuses a second Transform with an error and returns null; this stub returns
            // the existing one, swapping in a RectTransform when one is asked for, as Unity does.
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform))
                {
                    UseRectTransform();
                }
                return transformValue;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (activeInHierarchy)
            {
                EngineLoop.Awaken(c);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && c.GetType().Name == type)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeSelf)
            {
                return;
            }
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children.ToArray())
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transformValue; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !c.destroyed)
                {
                    received |= EngineLoop.CallMessage(mb, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
            }
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineLoop.LiveObjects())
            {
                if (go.transform.parent == null && go.activeInHierarchy)
                {
                    GameObject found = FindIn(go, name);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        private static GameObject FindIn(GameObject root, string name)
        {
            // Unity searches only root objects for a name that starts with a slash; this stub
            // drops the slash, so "/A" is also found deeper in the tree.
            if (name.StartsWith("/"))
            {
                name = name.Substring(1);
            }
            if (name.Contains("/"))
            {
                int slash = name.IndexOf('/');
                if (root.name != name.Substring(0, slash))
                {
                    return null;
                }
                Transform t = root.transform.Find(name.Substring(slash + 1));
                return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
            }
            if (root.name == name && root.activeInHierarchy)
            {
                return root;
            }
            foreach (Transform child in root.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    GameObject found = FindIn(child.gameObject, name);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        /// <summary>
        /// Unity throws for a tag that is not defined; this stub returns null.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in EngineLoop.LiveObjects())
            {
                if (go.tag == tag && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
