// Stand-in for the Unity 4 engine (UnityEngine.dll): cameras, rendering, sound, animation and
// navigation components. Nothing is drawn or heard: they hold the values the scripts set and read;
// cameras project, animations advance and agents walk.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float nearClipPlane = 0.3f;

        public static Camera main
        {
            get { return allCameras.FirstOrDefault(c => c.tag == "MainCamera"); }
        }

        public static Camera[] allCameras
        {
            get
            {
                return Scene.Active().SelectMany(go => go.components.OfType<Camera>())
                    .Where(c => c.enabled && !c.destroyed).ToArray();
            }
        }

        float TanHalf { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
        float Aspect { get { return (float)Screen.width / Screen.height; } }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float x = local.x / (local.z * TanHalf * Aspect), y = local.y / (local.z * TanHalf);
            return new Vector3((x + 1) / 2, (y + 1) / 2, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Ray ScreenPointToRay(Vector3 screen)
        {
            float x = screen.x / Screen.width * 2 - 1, y = screen.y / Screen.height * 2 - 1;
            Vector3 dir = transform.rotation * new Vector3(x * TanHalf * Aspect, y * TanHalf, 1);
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }
    }

    public sealed class AudioListener : Behaviour { }

    public sealed class AudioSource : Behaviour
    {
        public float pitch = 1;
        public float volume = 1;
        int playedFrame = -1;
        // no audio data: a played sound has ended by the next frame
        public bool isPlaying { get { return playedFrame == Scene.frame; } }
        public void Play() { playedFrame = Scene.frame; }
    }

    public sealed class Light : Behaviour
    {
        public float intensity = 1;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        Material instance;

        // as in Unity, the renderer's own copy of its shared material
        public Material material
        {
            get
            {
                if (instance == null)
                {
                    instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
                    sharedMaterial = instance;
                }
                return instance;
            }
            set { instance = value; sharedMaterial = value; }
        }

        /// <summary>
        /// A box the size of the object's lossy scale, centred on its position. Unity's renderer
        /// bounds instead enclose the rendered mesh in world space.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class SkinnedMeshRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[0];
        public Color startColor, endColor;
        public float startWidth, endWidth;

        public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }

    public sealed class ParticleSystem : Component
    {
        public float emissionRate = 10;
        public bool enableEmission = true;
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// This stub always returns a new shader, whereas Unity's Shader.Find returns null for a
        /// name it does not know.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public sealed class Material : Object
    {
        public Shader shader;
        Dictionary<string, object> values = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            values = new Dictionary<string, object>(source.values);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string property, Color value) { values[property] = value; }
        public Color GetColor(string property) { object v; return values.TryGetValue(property, out v) ? (Color)v : Color.white; }
        public void SetFloat(string property, float value) { values[property] = value; }
        public float GetFloat(string property) { object v; return values.TryGetValue(property, out v) ? (float)v : 0; }
        public void SetTexture(string property, Texture value) { values[property] = value; }
        public Texture GetTexture(string property) { object v; return values.TryGetValue(property, out v) ? (Texture)v : null; }
    }

    public class Texture : Object { }

    public sealed class Texture2D : Texture { }

    public sealed class RenderTexture : Texture { }

    public sealed class TextAsset : Object
    {
        public string text;
    }

    public static class RenderSettings
    {
        public static Color ambientLight;
        public static Material skybox;
    }

    public static class Graphics
    {
        // no drawing: the image effect's material is what the scripts set
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public sealed class AnimationClip : Object
    {
        public float length;
    }

    public sealed class AnimationState
    {
        public string name;
        public float length;
        public float speed = 1;
        public float time;
        public bool enabled;
        public AnimationClip clip;

        public float normalizedTime { get { return length > 0 ? time / length : 0; } }
    }

    public enum WrapMode { Once = 1, Loop = 2 }

    public sealed class Animation : Behaviour
    {
        internal List<AnimationState> list = new List<AnimationState>();
        public bool playAutomatically = true;
        public WrapMode wrapMode = WrapMode.Once;

        void Start()
        {
            if (playAutomatically)
            {
                Play();
            }
        }

        // the states of the prefab or the placed object: "name:length,name:length"
        public string states
        {
            set
            {
                foreach (string s in value.Split(',', StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] nl = s.Split(':');
                    float length = float.Parse(nl[1], System.Globalization.CultureInfo.InvariantCulture);
                    list.Add(new AnimationState { name = nl[0], length = length, clip = new AnimationClip { name = nl[0], length = length } });
                }
            }
        }

        public AnimationClip clip { get { return list.Count > 0 ? list[0].clip : null; } }

        public AnimationState this[string name] { get { return list.FirstOrDefault(s => s.name == name); } }

        public bool isPlaying { get { return list.Any(s => s.enabled); } }

        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

        public bool Play() { return clip != null && Play(clip.name); }

        public bool Play(string name)
        {
            AnimationState state = this[name];
            if (state == null)
            {
                Debug.Log("The animation state " + name + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState s in list)
            {
                if (s != state)
                {
                    s.enabled = false;
                    s.time = 0;
                }
            }
            Blend(name);
            return true;
        }

        /// <summary>
        /// Both forms switch at once here and ignore any fade length, whereas Unity fades the
        /// weights over time.
        /// </summary>
        public void CrossFade(string name) { Play(name); }
        public void CrossFade(string name, float fadeLength) { Play(name); }

        public void Blend(string name)
        {
            AnimationState state = this[name];
            if (state != null)
            {
                if (!state.enabled)
                {
                    state.time = 0;
                }
                state.enabled = true;
            }
        }

        public void Stop()
        {
            foreach (AnimationState s in list)
            {
                s.enabled = false;
                s.time = 0;
            }
        }

        public void Rewind()
        {
            foreach (AnimationState s in list)
            {
                s.time = 0;
            }
        }

        internal static void StepAll()
        {
            foreach (Animation a in Scene.Behaviours().OfType<Animation>())
            {
                foreach (AnimationState s in a.list.Where(s => s.enabled))
                {
                    s.time += Time.deltaTime * s.speed;
                    if (a.wrapMode == WrapMode.Loop && s.length > 0)
                    {
                        s.time = (s.time % s.length + s.length) % s.length;
                    }
                    else if (s.time >= s.length || s.time < 0)
                    {
                        s.enabled = false;
                        s.time = 0;
                    }
                }
            }
        }

        internal override void CopyFrom(Component source, Func<object, object> map)
        {
            Animation a = (Animation)source;
            list = a.list.Select(s => new AnimationState { name = s.name, length = s.length, speed = s.speed, clip = s.clip }).ToList();
            enabled = a.enabled;
            playAutomatically = a.playAutomatically;
            wrapMode = a.wrapMode;
        }
    }

    public enum AvatarIKGoal { LeftFoot, RightFoot }

    public sealed class Avatar : Object { }

    // a store of parameters; the float curves Unity's animation drives read what the host sets
    public sealed class Animator : Behaviour
    {
        internal Dictionary<string, float> parameters = new Dictionary<string, float>();
        Dictionary<AvatarIKGoal, Vector3> ikPositions = new Dictionary<AvatarIKGoal, Vector3>();
        Dictionary<AvatarIKGoal, float> ikWeights = new Dictionary<AvatarIKGoal, float>();
        bool inIK;

        public Avatar avatar;
        public bool stabilizeFeet;
        public bool feetPivotActive;
        public float gravityWeight;
        public Vector3 pivotPosition;
        public float pivotWeight;
        public float leftFeetBottomHeight;

        float Get(string name) { float v; return parameters.TryGetValue(name, out v) ? v : 0; }

        public bool GetBool(string name) { return Get(name) != 0; }
        public void SetBool(string name, bool value) { parameters[name] = value ? 1 : 0; }
        public int GetInteger(string name) { return (int)Get(name); }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public float GetFloat(string name) { return Get(name); }
        public void SetFloat(string name, float value) { parameters[name] = value; }

        // no pose is blended here: the weights have nothing to weigh
        public void SetLayerWeight(int layer, float weight) { }

        // IK goals and weights are only read and set inside OnAnimatorIK, as in Unity
        bool InIK()
        {
            if (!inIK)
            {
                Debug.LogError("Setting and getting IK Goals should only be done in OnAnimatorIK");
            }
            return inIK;
        }

        public Vector3 GetIKPosition(AvatarIKGoal goal) { Vector3 v; return InIK() && ikPositions.TryGetValue(goal, out v) ? v : transform.position; }
        public void SetIKPosition(AvatarIKGoal goal, Vector3 position) { if (InIK()) ikPositions[goal] = position; }
        public void SetIKPositionWeight(AvatarIKGoal goal, float weight) { if (InIK()) ikWeights[goal] = weight; }

        // where the goal ended up this frame: the pose moved toward the goal by its weight
        internal Vector3 IKResult(AvatarIKGoal goal)
        {
            Vector3 v;
            float w;
            return ikPositions.TryGetValue(goal, out v) && ikWeights.TryGetValue(goal, out w) ? Vector3.Lerp(transform.position, v, w) : transform.position;
        }

        internal static void StepAll()
        {
            foreach (Animator a in Scene.Behaviours().OfType<Animator>())
            {
                // the goals start from the pose: what was set last frame is gone
                a.ikPositions.Clear();
                a.ikWeights.Clear();
                a.inIK = true;
                Scene.SendTo(a.gameObject, "OnAnimatorIK", 0);
                a.inIK = false;
            }
        }

        internal override void CopyFrom(Component source, Func<object, object> map)
        {
            parameters = new Dictionary<string, float>(((Animator)source).parameters);
            enabled = ((Animator)source).enabled;
        }
    }

    // walks straight to its destination at its speed and faces where it walks; a new destination
    // resumes it, as Unity 4's agent did
    public sealed class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        /// <summary>
        /// Never set by this stub, so it stays false unless assigned. Unity's read-only pathPending
        /// is true while a path is being computed.
        /// </summary>
        public bool pathPending;
        Vector3 target;
        bool hasPath, stopped;

        public Vector3 destination { get { return target; } set { SetDestination(value); } }

        public bool SetDestination(Vector3 position)
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent.");
                return false;
            }
            target = position;
            hasPath = true;
            stopped = false;
            return true;
        }

        public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, target) : 0; } }

        public void Stop() { stopped = true; }
        public void Resume() { stopped = false; }

        internal static void StepAll()
        {
            foreach (NavMeshAgent a in Scene.Behaviours().OfType<NavMeshAgent>())
            {
                if (a.stopped || !a.hasPath)
                {
                    continue;
                }
                Vector3 way = a.target - a.transform.position;
                float step = a.speed * Time.deltaTime;
                a.transform.position = way.magnitude <= step ? a.target : a.transform.position + way.normalized * step;
                Vector3 flat = new Vector3(way.x, 0, way.z);
                if (flat.sqrMagnitude > 1e-6f)
                {
                    a.transform.rotation = Quaternion.LookRotation(flat);
                }
            }
        }
    }
}
