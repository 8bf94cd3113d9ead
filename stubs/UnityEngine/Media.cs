// Stand-in for Unity's assets and media components: Sprite, Texture(2D), RenderTexture, Camera, Canvas, CanvasGroup,
// ScreenCapture, AudioClip/AudioSource, Animator (+StateMachineBehaviour) and ParticleSystem. Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 100;
        public virtual int height { get; set; } = 100;
    }

    public class Texture2D : Texture
    {
        Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }
        // Takes the size from a PNG header where there is one.
        public bool LoadImage(byte[] data)
        {
            // Always returns true and loads no pixels, while Unity's LoadImage decodes PNG or JPG
            // data into the texture and returns false when it cannot.
            if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P')
            {
                width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
    }

    public class Sprite : Object
    {
        public Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; } = new Rect(0, 0, 100, 100);
        public Vector4 border { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture?.name };
    }

    public static class ScreenCapture
    {
        static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
        /// <summary>
        /// Writes the same fixed blank image at once on each call, whereas Unity captures the
        /// rendered screen at the end of the frame.
        /// </summary>
        public static void CaptureScreenshot(string filename) =>
            File.WriteAllBytes(Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename), BlankPng);
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        /// <summary>
        /// Draws nothing, unlike Unity's Camera.Render.
        /// </summary>
        public void Render() { }
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public float scaleFactor { get; set; } = 1;
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; } = 1;
    }

    public class AudioSource : Behaviour
    {
        bool playing, paused;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public float time { get; set; }
        /// <summary>
        /// Nothing advances time, so a clip stays playing until Stop or Pause, while in Unity a
        /// non-looping clip stops on its own after its length; PlayOneShot below plays nothing.
        /// </summary>
        public bool isPlaying => playing && !paused && clip != null;
        public void Play() { playing = true; paused = false; }
        public void Stop() { playing = false; paused = false; time = 0; }
        public void Pause() => paused = true;
        public void UnPause() => paused = false;
        public void PlayOneShot(AudioClip clip) { }
    }

    public class AnimationClip : Object { public float length { get; internal set; } = 0.5f; }
    public class RuntimeAnimatorController : Object
    {
        /// <summary>
        /// Always four clips, each 0.5 seconds long, not the clips of a real controller as in
        /// Unity.
        /// </summary>
        public AnimationClip[] animationClips { get; } = Enumerable.Range(0, 4).Select(_ => new AnimationClip()).ToArray();
    }
    public struct AnimatorStateInfo { public float length { get; internal set; } }

    public abstract class ScriptableObject : Object { }
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    // SetTrigger/Play enter a state named after the trigger; it exits (OnStateExit) after StateLength of virtual time
    // or when another state is entered. Behaviours attach to all states or to one state name. Animation events (clip
    // data, bound in a prefab as "state:Method" items) call Method on the object's behaviours when that state's clip ends.
    public class Animator : Behaviour
    {
        public List<string> events = new List<string>();
        public const float StateLength = 0.5f;
        readonly List<(StateMachineBehaviour b, string state)> behaviours = new List<(StateMachineBehaviour, string)>();
        string state; float enteredAt; bool exitPending;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();
        public string CurrentState => state;
        public void AddBehaviour(StateMachineBehaviour behaviour, string stateName = null) => behaviours.Add((behaviour, stateName));
        public void SetTrigger(string name) => Enter(name);
        public void Play(string stateName) => Enter(stateName);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { length = StateLength };
        // States are entered at once, with no transition between them.
        public bool IsInTransition(int layerIndex) => false;
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;

        void Enter(string name)
        {
            if (exitPending) Exit();
            state = name; enteredAt = Time.time; exitPending = true;
            foreach (var (b, s) in behaviours.ToList()) if (s == null || s == state) Call(() => b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0));
        }
        void Exit()
        {
            exitPending = false;
            foreach (var (b, s) in behaviours.ToList()) if (s == null || s == state) Call(() => b.OnStateExit(this, GetCurrentAnimatorStateInfo(0), 0));
        }
        static void Call(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }
        void Update()
        {
            if (!exitPending || Time.time - enteredAt < StateLength - 1e-4f) return;
            string ended = state;
            Exit();
            foreach (string[] e in events.Select(x => x.Split(':')).Where(x => x[0] == ended).ToList())
                foreach (var b in gameObject.GetComponents<MonoBehaviour>()) Engine.Send(b, e[1]);
        }
    }

    // Modules are views whose setters write through to the system, as in Unity.
    public sealed class ParticleSystem : Component
    {
        float startLifetime = 1, rateOverTime = 10, velocityX, forceX; Vector3 shapeScale = Vector3.one;
        public void Play() { }
        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);
        public ForceOverLifetimeModule forceOverLifetime => new ForceOverLifetimeModule(this);

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        public struct MainModule
        {
            readonly ParticleSystem ps; internal MainModule(ParticleSystem ps) { this.ps = ps; }
            /// <summary>
            /// Fixed at 1 whatever the system is set to, unlike Unity, where duration is a settable
            /// value of the system.
            /// </summary>
            public float duration => 1;
            public MinMaxCurve startLifetime { get => ps.startLifetime; set => ps.startLifetime = value.constant; }
        }
        public struct ShapeModule
        {
            readonly ParticleSystem ps; internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public Vector3 scale { get => ps.shapeScale; set => ps.shapeScale = value; }
        }
        public struct EmissionModule
        {
            readonly ParticleSystem ps; internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rateOverTime { get => ps.rateOverTime; set => ps.rateOverTime = value.constant; }
        }
        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem ps; internal VelocityOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve x { get => ps.velocityX; set => ps.velocityX = value.constant; }
        }
        public struct ForceOverLifetimeModule
        {
            readonly ParticleSystem ps; internal ForceOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve x { get => ps.forceX; set => ps.forceX = value.constant; }
        }
    }
}
