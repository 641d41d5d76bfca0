// Stand-in for the Unity 4 engine (UnityEngine.dll): the one scene and its frame loop. Messages are
// found by name on enabled behaviours of active objects, in Unity's order; levels load at the end of
// the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Scene
    {
        internal static List<GameObject> objects = new List<GameObject>();
        static HashSet<Behaviour> awakeDone = new HashSet<Behaviour>(ReferenceEqualityComparer.Instance);
        static HashSet<Behaviour> startDone = new HashSet<Behaviour>(ReferenceEqualityComparer.Instance);
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static string pendingLevel;
        internal static int frame;

        internal static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            startDone.Clear();
            awakeDone.Clear();
            coroutines.Clear();
            destroys.Clear();
            pendingLevel = null;
            Physics.Reset();
        }

        internal static IEnumerable<GameObject> Active()
        {
            return objects.Where(go => !go.destroyed && go.activeInHierarchy).ToArray();
        }

        internal static List<Behaviour> Behaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in Active())
            {
                foreach (Component c in go.components)
                {
                    Behaviour b = c as Behaviour;
                    if (b != null && b.enabled && !b.destroyed)
                    {
                        list.Add(b);
                    }
                }
            }
            return list;
        }

        // the method of that name, the form that takes as many arguments as are sent first
        static MethodInfo Method(Type type, string name, int count = -1)
        {
            string key = type.FullName + "." + name + "/" + count;
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (Type t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .OrderBy(mi => mi.GetParameters().Length != count).FirstOrDefault(mi => mi.Name == name);
                }
                methods[key] = m;
            }
            return m;
        }

        internal static bool Has(Behaviour b, string name) { return Method(b.GetType(), name) != null; }

        // calls a message on a behaviour as Unity does: an exception is logged and the frame goes on
        internal static void Send(Behaviour b, string name, params object[] args)
        {
            MethodInfo m = Method(b.GetType(), name, args.Length);
            if (m == null || b.destroyed || b.gameObject.destroyed)
            {
                return;
            }
            try
            {
                object result = m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator && b is MonoBehaviour)
                {
                    StartCoroutine((MonoBehaviour)b, (IEnumerator)result);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " in "
                    + b.GetType().Name + "." + name + "\n" + e.InnerException.StackTrace);
            }
        }

        internal static void SendAll(string name, params object[] args)
        {
            foreach (Behaviour b in Behaviours())
            {
                if (Has(b, name) && b.enabled && b.gameObject.activeInHierarchy)
                {
                    Send(b, name, args);
                }
            }
        }

        internal static void SendTo(GameObject go, string name, params object[] args)
        {
            foreach (Component c in go.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && b.enabled)
                {
                    Send(b, name, args);
                }
            }
        }

        internal static void Awake(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null && c.gameObject.activeInHierarchy && awakeDone.Add(b))
            {
                Send(b, "Awake");
            }
        }

        static void RunStarts()
        {
            foreach (Behaviour b in Behaviours())
            {
                if (startDone.Add(b))
                {
                    Send(b, "Start");
                }
            }
        }

        static void Phase(string name)
        {
            RunStarts();
            SendAll(name);
        }

        internal static void Step()
        {
            frame++;
            // deltaTime is a fixed 0.02 seconds scaled by timeScale, so each Step advances game
            // time by the same amount; Unity measures the real time each frame took.
            Time.deltaTime = 0.02f * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.BeginFrame();
            if (Time.timeScale > 0)
            {
                // FixedUpdate runs exactly once per Step here, and not at all while timeScale is
                // 0; Unity runs it zero or more times per frame, as many times as fixed timesteps
                // have elapsed.
                Phase("FixedUpdate");
                NavMeshAgent.StepAll();
                Physics.StepTriggers();
            }
            Phase("Update");
            StepCoroutines();
            Animation.StepAll();
            Animator.StepAll();
            Phase("LateUpdate");
            foreach (Camera cam in Camera.allCameras)
            {
                // OnRenderImage gets two new, empty render textures and nothing is drawn into
                // them; in Unity the source holds the camera's rendered image and the destination
                // is where the output goes.
                SendTo(cam.gameObject, "OnRenderImage", new RenderTexture(), new RenderTexture());
            }
            GUI.BeginFrame();
            Phase("OnGUI");
            GUI.EndFrame();
            EndFrame();
        }

        static void EndFrame()
        {
            foreach (KeyValuePair<Object, float> d in destroys.ToArray())
            {
                if (Time.time >= d.Value)
                {
                    destroys.Remove(d);
                    DestroyNow(d.Key);
                }
            }
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                Application.Load(level);
            }
        }

        internal static void LoadLevel(int index)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.kept)
                {
                    DestroyNow(go);
                }
            }
            Host.PlaceLevel(Application.loadedLevelName);
            SendAll("OnLevelWasLoaded", index);
        }

        internal static void DestroyLater(Object obj, float t)
        {
            if (!ReferenceEquals(obj, null))
            {
                destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                go.transform.Detach();
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
                go.destroyed = true;
                objects.Remove(go);
            }
            else
            {
                obj.destroyed = true;
                Component c = obj as Component;
                if (c != null && !(c is Transform))
                {
                    c.gameObject.components.Remove(c);
                }
            }
        }

        // Instantiate: the object tree copied, each component made anew and given the serialized
        // fields of its original, references into the tree pointing at their copies
        internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<GameObject> made = new List<GameObject>();
            GameObject copy = CloneTree(source, null, map, made);
            foreach (KeyValuePair<object, object> pair in map.ToArray())
            {
                Component from = pair.Key as Component;
                if (from != null)
                {
                    ((Component)pair.Value).CopyFrom(from, v => Map(v, map));
                }
            }
            copy.name = source.name + "(Clone)";
            if (position.HasValue)
            {
                copy.transform.localPosition = position.Value;
                copy.transform.localRotation = rotation;
            }
            foreach (GameObject go in made)
            {
                foreach (Component c in go.components.ToArray())
                {
                    Awake(c);
                }
            }
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<GameObject> made)
        {
            GameObject copy = new GameObject(source.name, true);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            if (parent != null)
            {
                copy.transform.SetParentLocal(parent);
            }
            made.Add(copy);
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.Attach(cc);
                    map[c] = cc;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, copy.transform, map, made);
            }
            return copy;
        }

        static object Map(object value, Dictionary<object, object> map)
        {
            object mapped;
            if (value is Object && map.TryGetValue(value, out mapped))
            {
                return mapped;
            }
            if (value is Array && value.GetType().GetElementType().IsSubclassOf(typeof(Object)))
            {
                Array a = (Array)((Array)value).Clone();
                for (int i = 0; i < a.Length; i++)
                {
                    a.SetValue(Map(a.GetValue(i), map), i);
                }
                return a;
            }
            return value;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner };
            co.routines.Push(routine);
            Advance(co);
            if (!co.done)
            {
                coroutines.Add(co);
            }
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (co.routines.Count > 0)
            {
                IEnumerator top = co.routines.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.GetType().Name + ": " + e.Message + " in a coroutine of " + co.owner.GetType().Name + "\n" + e.StackTrace);
                    co.done = true;
                    return;
                }
                if (!more)
                {
                    co.routines.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is WaitForSeconds)
                {
                    co.waitUntil = Time.time + ((WaitForSeconds)current).seconds;
                }
                else if (current is IEnumerator)
                {
                    co.routines.Push((IEnumerator)current);
                    continue;
                }
                else if (current is Coroutine)
                {
                    co.waitFor = (Coroutine)current;
                }
                return;
            }
            co.done = true;
        }

        static void StepCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.owner || !co.owner.gameObject)
                {
                    co.done = true;
                }
                else if (Time.time >= co.waitUntil && (co.waitFor == null || co.waitFor.done))
                {
                    co.waitFor = null;
                    Advance(co);
                }
                if (co.done)
                {
                    coroutines.Remove(co);
                }
            }
        }
    }
}
