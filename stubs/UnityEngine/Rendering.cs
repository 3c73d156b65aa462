// Stand-in for UnityEngine Camera, Canvas, CanvasGroup, Sprite, Renderer/SpriteRenderer and ParticleSystem (state only, nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private static readonly List<Camera> enabledCameras = new List<Camera>();
        private static Camera explicitMain;

        [SerializeField] private Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        [SerializeField] private float m_OrthographicSize = 5.4f;

        /// The camera set here while alive, else the first enabled camera.
        public static Camera main
        {
            get
            {
                if (explicitMain) return explicitMain;
                foreach (var c in enabledCameras)
                {
                    if (c) return c;
                }
                return null;
            }
            set => explicitMain = value;
        }

        internal static void ResetMain()
        {
            explicitMain = null;
            enabledCameras.Clear();
        }

        public Color backgroundColor { get => m_BackgroundColor; set => m_BackgroundColor = value; }

        // World units per screen pixel: the view is 2*orthographicSize high.
        private float unitsPerPixel => m_OrthographicSize * 2f / Screen.height;

        /// Orthographic mapping: the screen centre looks at the camera position; the ray points along +z.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            var p = transform.position;
            var origin = new Vector3(p.x + (pos.x - Screen.width / 2f) * unitsPerPixel, p.y + (pos.y - Screen.height / 2f) * unitsPerPixel, p.z);
            return new Ray(origin, Vector3.forward);
        }

        private void OnEnable() => enabledCameras.Add(this);
        private void OnDisable() => EngineLoop.RemoveRef(enabledCameras, this);
    }

    public sealed class Canvas : Behaviour
    {
        [SerializeField] private Camera m_Camera;

        public Camera worldCamera { get => m_Camera; set => m_Camera = value; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool ignoreParentGroups { get => m_IgnoreParentGroups; set => m_IgnoreParentGroups = value; }
    }

    /// Art asset; the host makes blank placeholders with Create.
    public sealed class Sprite : Object
    {
        internal Sprite() { }

        /// Stand-in factory for a blank sprite (the engine builds sprites from textures).
        public static Sprite Create(string name = "Sprite") => new Sprite { name = name };
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_FlipX;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public bool flipX { get => m_FlipX; set => m_FlipX = value; }
    }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] private bool m_PlayOnAwake = true;
        private bool playing;

        /// Writes go through to the system, as the engine's module structs do.
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public bool playOnAwake { get => system.m_PlayOnAwake; set => system.m_PlayOnAwake = value; }
        }

        public MainModule main => new MainModule(this);

        public void Play() => Play(true);
        public void Play(bool withChildren) => playing = true;
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => playing = false;

        private void OnEnable()
        {
            if (m_PlayOnAwake) playing = true;
        }

        private void OnDisable() => playing = false;
    }
}
