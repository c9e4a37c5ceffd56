// Stand-in for Unity's art and sound: plain placeholders. What the speakers would give
// (AudioSource.PlayClipAtPoint) and an Animator's state changes are printed, one line each.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class Texture2D : Object { }

    public class ScriptableObject : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class MeshRenderer : Component
    {
        private Material _material;

        public Material material
        {
            get { return _material ?? (_material = new Material()); }
            set { _material = value; }
        }
    }

    public class Animator : Behaviour
    {
        public void Play(string stateName) => Debug.Log($"[animation] {name}: {stateName}");
    }

    public class AudioSource : Behaviour
    {
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            if (clip != null) Debug.Log($"[sound] {clip.name}");
        }
    }
}
