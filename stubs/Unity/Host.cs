// Stand-in for the Unity engine (not Unity itself): the player loop, scene loading, Instantiate and the
// typed input of the start (tap, esc, click, drag, wait, show).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        float left;

        internal void Step(bool first = false)
        {
            if (!first && (left -= Time.deltaTime) > 0f) return;
            if (!routine.MoveNext()) { done = true; return; }
            left = (routine.Current as WaitForSeconds)?.seconds ?? 0f;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Host
    {
        public const float FrameTime = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool loading, pointerOverUI, mousePressed, escPressed;
        internal static Vector2 mousePosition;
        internal static string pendingScene, sceneName = "";

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static void Load(string name)
        {
            pendingScene = name;
            LoadNow();
        }

        // Объекты, которые сцена держит как префабы: вне сцены, пока их не скопирует Instantiate
        public static GameObject Prefab(GameObject go)
        {
            foreach (var g in go.Tree()) g.asset = true;
            return go;
        }

        internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.asset && g.activeInHierarchy).ToList();

        static void Call(Component c, string method)
        {
            var key = (c.GetType(), method);
            if (!methods.TryGetValue(key, out var m))
                methods[key] = m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (m != null) Safe(() => m.Invoke(c, null));
        }

        // Исключение скрипта печатается, а кадр идёт дальше, как в Unity
        static void Safe(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Console.WriteLine($"Exception: {e.GetType().Name}: {e.Message}");
            }
        }

        internal static void Wake(IEnumerable<GameObject> some)
        {
            foreach (var g in some.Where(g => !g.asset && g.activeInHierarchy).ToList())
                foreach (var c in g.components.Where(c => !c.awoken && !c.destroyed).ToList())
                {
                    c.awoken = true;
                    Call(c, "Awake");
                }
        }

        public static void Frame()
        {
            // deltaTime is fixed at 0.02 s times timeScale on every frame, unlike Unity, where it
            // is the measured duration of the previous frame.
            Time.deltaTime = FrameTime * Time.timeScale;
            Wake(objects);
            if (mousePressed)
                Physics2D.OverlapPoint(mousePosition)?.gameObject.components.ToList().ForEach(c => Call(c, "OnMouseDown"));
            List<Component> live, fresh;
            // Start и для того, что создали другие Start
            while ((fresh = (live = Live().SelectMany(g => g.components).ToList()).Where(c => !c.started && c.awoken && !c.destroyed).ToList()).Count > 0)
                foreach (var c in fresh)
                {
                    c.started = true;
                    Call(c, "Start");
                }
            foreach (var c in live.Where(c => c.started && c.go.activeInHierarchy && !c.destroyed)) Call(c, "Update");
            foreach (var co in routines.ToList())
            {
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) co.done = true;
                else Safe(() => co.Step());
            }
            routines.RemoveAll(co => co.done);
            foreach (var c in live.Where(c => c.started && c.go.activeInHierarchy && !c.destroyed)) Call(c, "LateUpdate");
            mousePressed = escPressed = false;

            foreach (var o in doomed.ToList()) Kill(o);
            doomed.Clear();
            if (pendingScene != null) LoadNow();
        }

        static void Kill(Object o)
        {
            if (o is Component c)
            {
                c.destroyed = true;
                c.go.components.Remove(c);
                return;
            }
            var go = (GameObject)o;
            go.transform.SetParent(null, false);
            foreach (var g in go.Tree().ToList())
            {
                g.destroyed = true;
                g.components.ForEach(x => x.destroyed = true);
                objects.Remove(g);
            }
        }

        static void LoadNow()
        {
            string name = pendingScene;
            pendingScene = null;
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded: it is not registered");
                return;
            }
            foreach (var g in objects.Where(g => g.transform.parent == null && !g.kept).ToList()) Kill(g);
            sceneName = name;
            // Awake всех объектов сцены — когда они созданы и связаны
            loading = true;
            build();
            loading = false;
            Wake(objects);
            // Первый кадр сцены: Start до первого ввода
            Frame();
        }

        internal static T Clone<T>(T original, Transform parent, Vector3? position) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            copy.transform.SetParent(parent, false);
            if (position.HasValue) copy.transform.position = position.Value;
            if (!loading) Wake(copy.Tree());
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, true) { activeSelf = source.activeSelf };
            map[source] = go;
            foreach (var c in source.components) map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType()));
            go.transform = (Transform)go.components[0];
            foreach (var child in source.transform.children) CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        // Как сериализация Unity: у скриптов копируются public и [SerializeField] поля, ссылки внутри копии ведут в копию
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (t.Assembly != typeof(Host).Assembly && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    object v = f.GetValue(from);
                    // Only Object references and Object arrays are remapped; any other reference
                    // value, such as a List, ends up shared by original and copy, unlike Unity,
                    // which copies serialized lists and serializable classes into the clone.
                    if (v is Object o && map.TryGetValue(o, out var mapped)) v = mapped;
                    else if (v is Object[] array)
                    {
                        var a = (Object[])array.Clone();
                        for (int i = 0; i < a.Length; i++)
                            if (a[i] is not null && map.TryGetValue(a[i], out var m)) a[i] = m;
                        v = a;
                    }
                    f.SetValue(to, v);
                }
        }

        public static GameObject Find(string name) => Live().FirstOrDefault(g => g.name == name);

        // Одна строка ввода: tap X Y, esc, click NAME, drag FROM TO, wait S, show
        public static void Command(string line)
        {
            var p = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 0) return;
            float F(int i) => float.Parse(p[i], CultureInfo.InvariantCulture);
            switch (p[0])
            {
                case "tap":
                    mousePosition = new Vector2(F(1), F(2));
                    mousePressed = true;
                    break;
                case "esc":
                    escPressed = true;
                    break;
                case "click":
                    UI(p[1], null, go =>
                    {
                        var b = go.GetComponent<Button>();
                        if (b != null && b.interactable) b.onClick.Invoke();
                        foreach (var h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData(null));
                    });
                    break;
                case "drag":
                    UI(p[1], p[2], from =>
                    {
                        var data = new PointerEventData(null) { pointerDrag = from, dragging = true };
                        foreach (var h in from.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
                        if (data.pointerDrag == null) return;
                        foreach (var h in from.GetComponents<IDragHandler>()) h.OnDrag(data);
                        foreach (var h in Find(p[2]).GetComponents<IDropHandler>()) h.OnDrop(data);
                        foreach (var h in from.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
                    });
                    break;
                case "wait":
                    for (int i = Mathf.RoundToInt(F(1) / FrameTime); i > 1; i--) Frame();
                    break;
                case "show":
                    Show();
                    return;
                default:
                    Console.WriteLine($"unknown command: {p[0]}");
                    return;
            }
            Frame();
        }

        static void UI(string name, string target, Action<GameObject> deliver)
        {
            var go = Find(name);
            if (go == null || (target != null && Find(target) == null))
            {
                Console.WriteLine($"no active object: {(go == null ? name : target)}");
                return;
            }
            pointerOverUI = true;
            Safe(() => deliver(go));
            pointerOverUI = false;
        }

        static void Show()
        {
            string F(float v) => v.ToString("0.##", CultureInfo.InvariantCulture);
            Console.WriteLine($"[{sceneName}]");
            foreach (var g in Live())
            {
                var text = g.GetComponent<TMP_Text>();
                var image = g.GetComponent<Image>();
                if (text != null) Console.WriteLine($"  {g.name}: {text.text}");
                else if (g.GetComponent<SpriteRenderer>() != null || g.GetComponent<Collider2D>() != null)
                    Console.WriteLine($"  {g.name} ({F(g.transform.position.x)}, {F(g.transform.position.y)})");
                else if (image != null && (image.sprite != null || image.fillAmount < 1f))
                    Console.WriteLine($"  {g.name}: image{(image.fillAmount < 1f ? " " + F(image.fillAmount) : "")}");
            }
        }
    }
}
