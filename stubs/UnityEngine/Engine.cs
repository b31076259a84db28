// Stand-in for the Unity engine's player loop: not an engine. Engine is the small driver that the
// host and the tests use: register the scenes, step a frame by a given time, queue a click.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public static class Engine {
        internal class Invocation {
            public MonoBehaviour owner;
            public string method;
            public IEnumerator routine;
            public float due;
            public float rate;
        }

        public static List<GameObject> roots = new List<GameObject>();
        internal static List<GameObject> destroyed = new List<GameObject>();
        internal static List<Invocation> invokes = new List<Invocation>();
        internal static float time;
        internal static float realtime;
        static float fixedTime;
        static Queue<Vector3> clicks = new Queue<Vector3>();
        static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        internal static int sceneIndex = -1;
        internal static int pendingScene = -1;
        public static bool quit;

        /// <summary>Registers a scene's builder; the order of calls gives the build indexes.</summary>
        public static void addScene(string name, Action build) {
            scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        internal static int sceneIndexOf(string name) {
            int index = scenes.FindIndex(s => s.Key == name);
            if (index < 0) {
                Debug.Log("Scene '" + name + "' is not in the build");
            }
            return index;
        }

        /// <summary>Unloads the current scene and builds the one at index, at once.</summary>
        public static void loadScene(int index) {
            foreach (GameObject root in roots.ToList()) {
                unload(root);
            }
            roots.Clear();
            invokes.Clear();
            destroyed.Clear();
            sceneIndex = index;
            pendingScene = -1;
            scenes[index].Value();
            foreach (GameObject root in roots.ToList()) {
                awake(root);
            }
        }

        public static void click(Vector3 screenPosition) {
            clicks.Enqueue(screenPosition);
        }

        /// <summary>Runs one frame after deltaTime seconds of real time.</summary>
        public static void step(float deltaTime) {
            realtime += deltaTime;
            time += deltaTime * Time.timeScale;
            Input.mouseDown = clicks.Count > 0;
            if (Input.mouseDown) {
                Input.mousePosition = clicks.Dequeue();
            }
            // Start goes to every active behaviour that has not had it, with no enabled flag
            // checked because Behaviour here has none, unlike Unity, which holds Start back from a
            // disabled behaviour.
            foreach (MonoBehaviour b in behaviours().Where(b => !b.started)) {
                b.started = true;
                b.send("Start");
            }
            // The fixed step is a constant 0.02 s of scaled time here, where Unity takes it from
            // Time.fixedDeltaTime.
            while (fixedTime + 0.02f <= time) {
                fixedTime += 0.02f;
                foreach (MonoBehaviour b in behaviours()) {
                    b.send("FixedUpdate");
                }
            }
            foreach (MonoBehaviour b in behaviours()) {
                b.send("Update");
            }
            foreach (Invocation i in invokes.ToList()) {
                while (invokes.Contains(i) && i.due <= time) {
                    if (i.routine != null) {
                        invokes.Remove(i);
                        if (resume(i)) {
                            invokes.Add(i);
                        }
                    } else {
                        i.due = i.rate > 0 ? i.due + i.rate : float.MaxValue;
                        i.owner.send(i.method);
                        if (i.rate <= 0) {
                            invokes.Remove(i);
                        }
                    }
                }
            }
            Input.mouseDown = false;
            foreach (GameObject go in destroyed.ToList()) {
                go.transform.SetParent(null);
                roots.Remove(go);
                unload(go);
            }
            destroyed.Clear();
            if (pendingScene >= 0) {
                loadScene(pendingScene);
            }
        }

        /// <summary>Runs a coroutine to its next yield; false once it has ended.</summary>
        internal static bool resume(Invocation coroutine) {
            if (!coroutine.routine.MoveNext()) {
                return false;
            }
            WaitForSeconds wait = coroutine.routine.Current as WaitForSeconds;
            coroutine.due = time + (wait != null ? wait.seconds : 0);
            return true;
        }

        internal static void awake(GameObject go) {
            if (!go.activeInHierarchy) {
                return;
            }
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList()) {
                b.awoken = true;
                b.send("Awake");
            }
            foreach (Transform child in go.transform.children.ToList()) {
                awake(child.gameObject);
            }
        }

        static void unload(GameObject go) {
            foreach (Transform child in go.transform.children.ToList()) {
                unload(child.gameObject);
            }
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>()) {
                invokes.RemoveAll(i => i.owner == b);
                if (b.awoken) {
                    b.send("OnDestroy");
                }
            }
        }

        static List<MonoBehaviour> behaviours() {
            List<MonoBehaviour> found = new List<MonoBehaviour>();
            foreach (GameObject root in roots.ToList()) {
                collect(root, found);
            }
            return found;
        }

        static void collect(GameObject go, List<MonoBehaviour> found) {
            if (!go.active || go.destroyed) {
                return;
            }
            found.AddRange(go.components.OfType<MonoBehaviour>());
            foreach (Transform child in go.transform.children) {
                collect(child.gameObject, found);
            }
        }
    }

    public static class Time {
        public static float timeScale = 1.0f;

        /// <summary>
        /// This is the sum of the deltaTime values given to Engine.step, not wall-clock time as in
        /// Unity, so it stands still between steps.
        /// </summary>
        public static float realtimeSinceStartup {
            get { return Engine.realtime; }
        }
    }

    public class WaitForSeconds {
        internal float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public int buildIndex;
    }

    public static class SceneManager {
        /// <summary>The scene changes at the end of the frame, as in Unity.</summary>
        public static void LoadScene(string sceneName) {
            LoadScene(Engine.sceneIndexOf(sceneName));
        }

        /// <summary>
        /// A negative index is dropped without a word here, where Unity logs an error.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) {
            if (sceneBuildIndex >= 0) {
                Engine.pendingScene = sceneBuildIndex;
            }
        }

        public static Scene GetActiveScene() {
            return new Scene { buildIndex = Engine.sceneIndex };
        }
    }
}
