// Stand-in for the Unity engine's scene objects: not an engine, only the members the game's scripts
// call. Objects, components, transforms and MonoBehaviour messages, driven by Engine.step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public string name;

        /// <summary>
        /// Only a bare GameObject with the original's name plus "(Clone)", the given position and
        /// its scale is made here: no components or children are copied and the rotation is
        /// ignored, where Unity copies the whole object.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            GameObject source = original as GameObject;
            GameObject clone = new GameObject(source.name + "(Clone)");
            clone.transform.position = position;
            clone.transform.localScale = source.transform.localScale;
            return clone as T;
        }

        /// <summary>
        /// Only GameObjects are destroyed here; a component passed in is ignored, where Unity
        /// removes that component.
        /// </summary>
        public static void Destroy(Object obj) {
            GameObject go = obj as GameObject;
            if (go != null && !go.destroyed) {
                go.destroyed = true;
                Engine.destroyed.Add(go);
            }
        }
    }

    public class GameObject : Object {
        public Transform transform;
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool destroyed;

        public GameObject(string name) {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.roots.Add(this);
        }

        public bool activeSelf {
            get { return active; }
        }

        public bool activeInHierarchy {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only Awake is sent on activation here; OnEnable and OnDisable are never sent, unlike
        /// Unity.
        /// </summary>
        public void SetActive(bool value) {
            bool wasActive = activeInHierarchy;
            active = value;
            if (!wasActive && activeInHierarchy) {
                Engine.awake(this);
            }
        }

        public T AddComponent<T>() where T : Component, new() {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy) {
                Engine.awake(this);
            }
            return component;
        }

        public T GetComponent<T>() {
            foreach (Component c in components) {
                if (c is T) {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>() {
            return components.OfType<T>().ToArray();
        }

        /// <summary>
        /// Inactive children are searched here too, where Unity's default skips them.
        /// </summary>
        public T GetComponentInChildren<T>() {
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++) {
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        public static GameObject Find(string name) {
            foreach (GameObject root in Engine.roots) {
                GameObject found = find(root, name);
                if (found != null) {
                    return found;
                }
            }
            return null;
        }

        static GameObject find(GameObject go, string name) {
            if (!go.active || go.destroyed) {
                return null;
            }
            if (go.name == name) {
                return go;
            }
            foreach (Transform child in go.transform.children) {
                GameObject found = find(child.gameObject, name);
                if (found != null) {
                    return found;
                }
            }
            return null;
        }
    }

    public class Component : Object {
        public GameObject gameObject;

        public Transform transform {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component {
        /// <summary>
        /// The position is a plain field here, not derived from the parent, so moving a parent
        /// leaves its children where they were, unlike Unity.
        /// </summary>
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent;
        internal List<Transform> children = new List<Transform>();

        public int childCount {
            get { return children.Count; }
        }

        public Transform GetChild(int index) {
            return children[index];
        }

        public void SetParent(Transform newParent) {
            if (parent != null) {
                parent.children.Remove(this);
            } else {
                Engine.roots.Remove(gameObject);
            }
            parent = newParent;
            if (parent != null) {
                parent.children.Add(this);
            } else {
                Engine.roots.Add(gameObject);
            }
        }

        /// <summary>Walks a path such as "A/B/C" through the children, inactive ones included.</summary>
        public Transform Find(string path) {
            Transform current = this;
            foreach (string part in path.Split('/')) {
                current = current.children.Find(t => t.name == part && !t.gameObject.destroyed);
                if (current == null) {
                    return null;
                }
            }
            return current;
        }

        public new string name {
            get { return gameObject.name; }
        }
    }

    public class Behaviour : Component {
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken;
        internal bool started;

        /// <summary>Calls a message by name, private ones included, as Unity does.</summary>
        internal void send(string message) {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null) {
                return;
            }
            try {
                method.Invoke(this, null);
            } catch (TargetInvocationException e) {
                Debug.Log(e.InnerException);
            }
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate) {
            Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, due = Engine.time + time, rate = repeatRate });
        }

        public void CancelInvoke(string methodName) {
            Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        }

        public bool IsInvoking(string methodName) {
            return Engine.invokes.Exists(i => i.owner == this && i.method == methodName);
        }

        public void StartCoroutine(IEnumerator routine) {
            Engine.Invocation coroutine = new Engine.Invocation { owner = this, routine = routine };
            if (Engine.resume(coroutine)) {
                Engine.invokes.Add(coroutine);
            }
        }

        public void StopCoroutine(IEnumerator routine) {
            Engine.invokes.RemoveAll(i => i.owner == this && i.routine == routine);
        }
    }

    public class HideInInspector : Attribute {
    }
}
