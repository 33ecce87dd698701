//Stands in for the Unity engine: objects, components, scripts, scenes and the frame loop that runs them
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        //Clones a GameObject with its components and children
        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject can be cloned here, since a component fails the cast; Unity's
            // Instantiate also takes a component and returns the matching one on the copy.
            GameObject clone = ((GameObject)(Object)original).Clone(null);
            clone.name = original.name + "(Clone)";
            return (T)(Object)clone;
        }

        public static void Destroy(Object obj)
        {
            // Destruction is immediate here and only a GameObject is accepted; Unity also destroys
            // single components, and it does so only after the current Update loop.
            GameObject gameObject = (GameObject)obj;
            gameObject.transform.SetParent(null, false);
            PlayerLoop.roots.Remove(gameObject);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).kept = true;
        }
    }

    public class GameObject : Object
    {
        public Transform transform;
        public bool activeSelf { get; private set; } = true;
        internal bool kept;

        List<Component> components = new List<Component>();

        //A new object is a root of the loaded scene; its transform is a RectTransform, as on a canvas
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<RectTransform>();
            PlayerLoop.roots.Add(this);
        }

        public static GameObject Find(string name)
        {
            return PlayerLoop.ActiveObjects().Find(gameObject => gameObject.name == name);
        }

        public void SetActive(bool value)
        {
            // Only the flag changes: OnEnable and OnDisable are never called, unlike in Unity.
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            foreach(Component component in components)
            {
                if(component is T found) return found;
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);

            if(component is MonoBehaviour behaviour)
            {
                PlayerLoop.behaviours.Add(behaviour);
                // Awake runs even when the object is inactive, whereas Unity waits until it
                // becomes active.
                behaviour.Call("Awake");
            }
            return component;
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject clone = new GameObject(name);
            clone.activeSelf = activeSelf;
            // Cloned behaviours are not added to PlayerLoop.behaviours and get no Awake, so they
            // never receive Start or Update, unlike Unity's clones.
            clone.components = components.ConvertAll(component => component.Clone(clone));
            clone.transform = (Transform)clone.components[0];
            clone.transform.SetParent(parent, false);

            foreach(Transform child in transform.children)
                child.gameObject.Clone(clone.transform);

            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual Component Clone(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Transform : Component
    {
        internal Transform parent;
        internal List<Transform> children = new List<Transform>();

        //A child by name, active or not
        public Transform Find(string childName)
        {
            // Only direct children are searched, so a path such as a/b finds nothing, whereas
            // Unity's Transform.Find follows paths.
            return children.Find(child => child.gameObject.name == childName);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if(this.parent == null) PlayerLoop.roots.Remove(gameObject);
            else                    this.parent.children.Remove(this);

            this.parent = parent;

            if(parent == null) PlayerLoop.roots.Add(gameObject);
            else               parent.children.Add(this);
        }

        internal override Component Clone(GameObject owner)
        {
            Transform copy = (Transform)base.Clone(owner);
            copy.parent = null;
            copy.children = new List<Transform>();
            return copy;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Rect rect => new Rect(0, 0, sizeDelta.x, sizeDelta.y);
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
        internal List<IEnumerator> coroutines = new List<IEnumerator>();

        //Runs the routine up to its first yield now, and on from there in the frames to come
        public void StartCoroutine(IEnumerator routine)
        {
            if(routine.MoveNext()) coroutines.Add(routine);
        }

        //Calls Awake, Start or Update, private or not, as Unity does
        internal void Call(string method)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    //The engine's part that the player stand-in drives: the loaded scene's objects and one frame at a time
    internal static class PlayerLoop
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static Action<string> buildScene;

        static float lastFrameTime;

        internal static List<GameObject> ActiveObjects()
        {
            List<GameObject> found = new List<GameObject>();
            foreach(GameObject root in roots.ToArray())
                AddActive(root.transform, found);
            return found;
        }

        static void AddActive(Transform transform, List<GameObject> found)
        {
            if(!transform.gameObject.activeSelf) return;

            found.Add(transform.gameObject);
            foreach(Transform child in transform.children)
                AddActive(child, found);
        }

        //Loads the scene asked for, then calls Start, Update and the coroutines; true when a scene was loaded
        internal static bool Frame()
        {
            string scene = SceneManagement.SceneManager.pendingScene;
            if(scene != null)
            {
                SceneManagement.SceneManager.pendingScene = null;
                roots.RemoveAll(root => !root.kept);
                buildScene(scene);
            }

            float now = Time.realtimeSinceStartup;
            Time.deltaTime = now - lastFrameTime;
            lastFrameTime = now;

            List<GameObject> active = ActiveObjects();
            List<MonoBehaviour> running = behaviours.FindAll(behaviour => active.Contains(behaviour.gameObject));

            foreach(MonoBehaviour behaviour in running)
            {
                if(behaviour.started) continue;
                behaviour.started = true;
                behaviour.Call("Start");
            }

            foreach(MonoBehaviour behaviour in running)
                behaviour.Call("Update");

            foreach(MonoBehaviour behaviour in running)
            {
                foreach(IEnumerator routine in behaviour.coroutines.ToArray())
                {
                    // Only WaitForSecondsRealtime delays a routine; any other yielded value, such
                    // as a nested IEnumerator, resumes it next frame, whereas Unity first runs the
                    // nested routine to its end.
                    if(routine.Current is WaitForSecondsRealtime wait && wait.keepWaiting) continue;
                    if(!routine.MoveNext()) behaviour.coroutines.Remove(routine);
                }
            }
            return scene != null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static string pendingScene;

        //As in Unity, the scene replaces the last one at the start of the next frame
        public static void LoadScene(string sceneName)
        {
            pendingScene = sceneName;
        }
    }
}
