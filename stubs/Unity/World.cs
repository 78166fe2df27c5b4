// Stand-in for the Unity engine (not Unity itself): camera, 2D colliders, sprites, textures, sound,
// video and scenes. Nothing is drawn or heard: sound prints the clip that plays.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main => FindAnyObjectByType<Camera>();
        // Набранная точка уже в мировых координатах
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public static class Physics2D
    {
        /// <summary>
        /// Only box colliders are checked, as axis-aligned boxes centred on the transform position;
        /// Unity also takes into account the collider's offset, the transform's rotation and scale,
        /// and every other 2D collider shape.
        /// </summary>
        public static Collider2D OverlapPoint(Vector2 point) => Object.FindObjectsByType<BoxCollider2D>().FirstOrDefault(c =>
            Math.Abs(point.x - c.transform.position.x) <= c.size.x / 2f && Math.Abs(point.y - c.transform.position.y) <= c.size.y / 2f);
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture };
    }

    public enum TextureFormat { RGBA32 }

    public class Texture2D : Object
    {
        Color[] pixels;
        public int width { get; }
        public int height { get; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }
        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
        public void Apply() { }
    }

    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public void Play() => Console.WriteLine($"♪ {name}: {clip?.name}{(loop ? " (loop)" : "")}");
        public void PlayOneShot(AudioClip oneShot) => Console.WriteLine($"♪ {name}: {oneShot?.name}");
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length { get; }
        // Заглушка ролика: только имя и длина
        public VideoClip(string name, double length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public VideoClip clip;
        public event EventHandler loopPointReached;
        double time;
        bool ended;

        private void Update()
        {
            if (clip == null || ended || (time += Time.deltaTime) < clip.length) return;
            ended = true;
            loopPointReached?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // Загрузка в конце кадра
        public static void LoadScene(string sceneName) => Host.pendingScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Host.sceneName };
    }
}
