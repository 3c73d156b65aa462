// Stand-in for UnityEngine Camera, Canvas, CanvasGroup, Sprite, Renderer/SpriteRenderer and ParticleSystem (state only, nothing is drawn).

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField] private Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        [SerializeField] private float m_OrthographicSize = 5.4f;

        /// The host sets it.
        public static Camera main { get; set; }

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

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }

    /// Art asset; the host makes blank placeholders with Create.
    public sealed class Sprite : Object
    {
        internal Sprite() { }

        /// Stand-in factory for a blank sprite (the engine builds sprites from textures).
        public static Sprite Create(string name) => new Sprite { name = name };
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

        /// Writes go through to the system, as the engine's module structs do.
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public bool playOnAwake { get => system.m_PlayOnAwake; set => system.m_PlayOnAwake = value; }
        }

        public MainModule main => new MainModule(this);

        public void Play() { }
        public void Stop() { }
    }
}
