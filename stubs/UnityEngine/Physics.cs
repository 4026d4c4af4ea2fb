// Plain stand-in for the Unity engine: 2D trigger colliders and the EventSystem's pointer input.
// Each frame, enabled colliders on active objects that overlap in x and y, one of them a
// trigger, send OnTriggerEnter2D, OnTriggerStay2D and OnTriggerExit2D to both objects. The host
// presses, drags and releases at screen points; that reaches the topmost collider beneath.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        /// <summary>
        /// A collider of any type other than BoxCollider2D is a single point at its transform
        /// position here, where Unity gives each collider shape a real extent.
        /// </summary>
        internal virtual Bounds WorldBounds { get { return new Bounds(transform.position, Vector3.zero); } }

        internal bool IsLive { get { return !destroyed && enabled && gameObject.activeInHierarchy; } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        internal override Bounds WorldBounds
        {
            get
            {
                var scale = transform.lossyScale;
                // The box stays aligned to the world axes and ignores the transform's rotation,
                // where Unity turns the box with its transform.
                var size3 = new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0);
                return new Bounds(transform.TransformPoint(offset), size3);
            }
        }
    }

    internal static class Physics2D
    {
        internal static readonly List<(Collider2D, Collider2D)> pairs = new List<(Collider2D, Collider2D)>();

        static bool Overlap(Bounds p, Bounds q)
        {
            return p.min.x < q.max.x && q.min.x < p.max.x && p.min.y < q.max.y && q.min.y < p.max.y;
        }

        internal static IEnumerable<Collider2D> Live()
        {
            return Engine.Colliders().Where(c => c.IsLive).ToList();
        }

        internal static void Simulate()
        {
            var live = Live().ToList();
            var bounds = live.Select(c => c.WorldBounds).ToList();
            var now = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    var a = live[i];
                    var b = live[j];
                    // No Rigidbody2D is required here, but in Unity a trigger message needs a
                    // Rigidbody2D on at least one of the two objects.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap(bounds[i], bounds[j]))
                        now.Add((a, b));
                }
            var before = new HashSet<(Collider2D, Collider2D)>(pairs);
            var after = new HashSet<(Collider2D, Collider2D)>(now);
            foreach (var pair in pairs.Where(p => !after.Contains(p)).ToList())
                Tell(pair, "OnTriggerExit2D");
            foreach (var pair in now)
                Tell(pair, before.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            pairs.Clear();
            pairs.AddRange(now);
        }

        // Trigger messages reach every behaviour of both objects, disabled ones too, as in Unity.
        static void Tell((Collider2D, Collider2D) pair, string message)
        {
            Send(pair.Item1, pair.Item2, message);
            Send(pair.Item2, pair.Item1, message);
        }

        static void Send(Collider2D self, Collider2D other, string message)
        {
            if (self.destroyed || !self.gameObject.activeInHierarchy) return;
            foreach (var mb in self.gameObject.components.OfType<MonoBehaviour>().ToList())
                Engine.Send(mb, message, other);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public GameObject pointerPress;
        public GameObject pointerDrag;
        public bool dragging;
    }

    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }

    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

    // The host's part of Unity's EventSystem: one pointer, pressed, moved and released at screen
    // points.
    public static class EventSystem
    {
        static PointerEventData _pointer;

        internal static void Release() { _pointer = null; }

        static GameObject Raycast(Vector2 screen)
        {
            var camera = Camera.main;
            if (camera == null) return null;
            var world = camera.ScreenToWorldPoint(screen);
            Collider2D hit = null;
            foreach (var c in Physics2D.Live())
            {
                var b = c.WorldBounds;
                if (world.x < b.min.x || world.x > b.max.x || world.y < b.min.y || world.y > b.max.y) continue;
                if (hit == null || c.transform.position.z <= hit.transform.position.z) hit = c;
            }
            return hit == null ? null : hit.gameObject;
        }

        // The first object from go up its parents with an enabled behaviour handling T.
        static GameObject Handler<T>(GameObject go)
        {
            for (var t = go == null ? null : go.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Any()) return t.gameObject;
            return null;
        }

        static List<T> Handlers<T>(GameObject go)
        {
            return go.components.Where(c => c is Behaviour b && b.isActiveAndEnabled).OfType<T>().ToList();
        }

        static void Execute<T>(GameObject go, System.Action<T> call)
        {
            if (go == null) return;
            foreach (var handler in Handlers<T>(go))
            {
                try { call(handler); }
                catch (System.Exception e) { Debug.LogException(e); }
            }
        }

        public static void PointerDown(Vector2 screen)
        {
            Engine.RunStarts();
            var hit = Raycast(screen);
            _pointer = new PointerEventData
            {
                position = screen,
                pointerPress = Handler<IPointerClickHandler>(hit),
                pointerDrag = Handler<IDragHandler>(hit)
            };
        }

        public static void PointerMove(Vector2 screen)
        {
            Engine.RunStarts();
            if (_pointer == null) return;
            _pointer.position = screen;
            if (_pointer.pointerDrag == null) return;
            // The first move after a press starts the drag, however short it is, where Unity's
            // EventSystem waits until the pointer passes its drag threshold.
            if (!_pointer.dragging)
            {
                _pointer.dragging = true;
                Execute<IBeginDragHandler>(_pointer.pointerDrag, h => h.OnBeginDrag(_pointer));
            }
            Execute<IDragHandler>(_pointer.pointerDrag, h => h.OnDrag(_pointer));
        }

        public static void PointerUp(Vector2 screen)
        {
            Engine.RunStarts();
            if (_pointer == null) return;
            var data = _pointer;
            data.position = screen;
            var hit = Raycast(screen);
            // A release is a click on what was pressed, or else a drop; then the drag ends.
            if (data.pointerPress != null && (!data.dragging || data.pointerPress == data.pointerDrag)
                && Handler<IPointerClickHandler>(hit) == data.pointerPress)
                Execute<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
            else if (data.dragging)
                Execute<IDropHandler>(Handler<IDropHandler>(hit), h => h.OnDrop(data));
            if (data.dragging)
                Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
            _pointer = null;
        }

        public static void Tap(Vector2 screen)
        {
            PointerDown(screen);
            PointerUp(screen);
        }
    }
}
