// Stand-in for the Unity engine so the scripts in src/ run outside it: a small 2D physics of
// boxes, with gravity, push-out from solid boxes, contact messages and raycasts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public float gravityScale = 1;

        public float linearVelocityX { get => linearVelocity.x; set => linearVelocity.x = value; }
        public float linearVelocityY { get => linearVelocity.y; set => linearVelocity.y = value; }

        // Mass is 1, so an impulse is a change of velocity and a force acts over one step.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            Vector2 change = mode == ForceMode2D.Impulse ? force : force * Time.deltaTime;
            linearVelocity = new Vector2(linearVelocity.x + change.x, linearVelocity.y + change.y);
        }
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        // A box with no Rigidbody2D of its own belongs to its parent's body.
        internal Rigidbody2D body => GetComponentInParent<Rigidbody2D>();

        internal float Gap(BoxCollider2D other, Func<Vector3, float> axis, Func<Vector2, float> extent)
        {
            return Math.Abs(axis(transform.position) - axis(other.transform.position)) - (extent(size) + extent(other.size)) / 2;
        }
    }

    public class Collision2D
    {
        public GameObject gameObject { get; }
        public Transform transform => gameObject.transform;

        internal Collision2D(GameObject gameObject) { this.gameObject = gameObject; }
    }

    public struct LayerMask
    {
        int mask;

        public static implicit operator int(LayerMask layerMask) => layerMask.mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { mask = mask };
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        internal static HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        static List<BoxCollider2D> Boxes() => GameObject.Active<BoxCollider2D>().ToList();

        /// <summary>
        /// The nearest box on a layer in the mask that the ray meets within distance; a ray that
        /// starts inside a box hits it.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var nearest = new RaycastHit2D();
            float nearestDistance = float.MaxValue;
            foreach (BoxCollider2D box in Boxes().Where(b => (layerMask & (1 << b.gameObject.layer)) != 0))
            {
                float enter = 0, leave = distance;
                Vector3 center = box.transform.position;
                foreach (var (o, d, c, e) in new[] { (origin.x, direction.x, center.x, box.size.x / 2), (origin.y, direction.y, center.y, box.size.y / 2) })
                {
                    if (d == 0)
                    {
                        if (Math.Abs(o - c) > e) { leave = -1; }
                        continue;
                    }
                    float near = (c - Math.Sign(d) * e - o) / d, far = (c + Math.Sign(d) * e - o) / d;
                    enter = Math.Max(enter, near);
                    leave = Math.Min(leave, far);
                }
                if (enter <= leave && enter < nearestDistance)
                {
                    nearestDistance = enter;
                    nearest.collider = box;
                }
            }
            return nearest;
        }

        /// <summary>
        /// Gravity, then motion; a body's solid box that overlaps a solid box with no body is
        /// pushed out along the shallower axis, and that part of its velocity is zeroed. Then
        /// each new contact between boxes of different bodies sends its Enter message to both.
        /// </summary>
        internal static void Step()
        {
            List<BoxCollider2D> boxes = Boxes();
            List<BoxCollider2D> walls = boxes.Where(b => !b.isTrigger && b.body == null).ToList();
            foreach (Rigidbody2D body in GameObject.Active<Rigidbody2D>().ToList())
            {
                body.linearVelocityY -= 9.81f * body.gravityScale * Time.deltaTime;
                body.transform.position += new Vector3(body.linearVelocityX, body.linearVelocityY, 0) * Time.deltaTime;
                foreach (BoxCollider2D box in boxes.Where(b => !b.isTrigger && b.body == body))
                {
                    foreach (BoxCollider2D wall in walls)
                    {
                        float gapX = box.Gap(wall, p => p.x, s => s.x), gapY = box.Gap(wall, p => p.y, s => s.y);
                        if (gapX >= 0 || gapY >= 0) { continue; }
                        Vector3 away = box.transform.position - wall.transform.position;
                        if (gapX > gapY)
                        {
                            body.transform.position -= new Vector3(Math.Sign(away.x) * gapX, 0, 0);
                            body.linearVelocityX = 0;
                        }
                        else
                        {
                            body.transform.position -= new Vector3(0, Math.Sign(away.y) * gapY, 0);
                            body.linearVelocityY = 0;
                        }
                    }
                }
            }

            var touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider2D a = boxes[i], b = boxes[j];
                    if (a.body == b.body || a.Gap(b, p => p.x, s => s.x) > 1e-3f || a.Gap(b, p => p.y, s => s.y) > 1e-3f) { continue; }
                    touching.Add((a, b));
                    if (contacts.Contains((a, b)) || contacts.Contains((b, a))) { continue; }
                    if (a.isTrigger || b.isTrigger)
                    {
                        Send(a, "OnTriggerEnter2D", b);
                        Send(b, "OnTriggerEnter2D", a);
                    }
                    else
                    {
                        Send(a, "OnCollisionEnter2D", new Collision2D(b.gameObject));
                        Send(b, "OnCollisionEnter2D", new Collision2D(a.gameObject));
                    }
                }
            }
            contacts = touching;
        }

        static void Send(BoxCollider2D box, string message, object other)
        {
            foreach (MonoBehaviour script in box.gameObject.components.OfType<MonoBehaviour>().ToList()) { Engine.Call(script, message, other); }
        }
    }
}
