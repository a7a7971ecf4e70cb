// Stand-in for Unity's renderers, materials, text meshes, particles and audio: they hold the state
// the code sets and reads; nothing is drawn or heard.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On
    }
}

namespace UnityEngine
{
    public class Material : Object
    {
        public Material(string name) => this.name = name;
    }

    public class Renderer : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public Material material { get; set; }
        /// <summary>The stand-in makes no per-renderer copies, so the shared material is the one it holds.</summary>
        public Material sharedMaterial => material;
        [field: SerializeField] public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
    }

    public class TextMesh : Component
    {
        [field: SerializeField] public string text { get; set; } = "";
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }

    public class AudioSource : Behaviour
    {
        /// <summary>There is no sound here: playing only marks it as played.</summary>
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }
}
