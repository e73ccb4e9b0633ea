// Stand-in for Unity (UnityEngine 2D physics): bodies move by their velocity, queries see circles
// and axis-aligned boxes, and touching colliders get OnCollisionEnter2D. There are no forces and
// no contact resolution: bodies pass through each other.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyInterpolation2D { None, Interpolate }

    /// <summary>
    /// Position and rotation are its transform's.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity { get; set; }
        /// <summary>
        /// Stored but never read, so it has no effect in this stub, unlike Unity, where Interpolate
        /// smooths the transform between physics steps.
        /// </summary>
        public RigidbodyInterpolation2D interpolation { get; set; }
        public Vector2 position => transform.position;
        public float rotation => transform.eulerAngles.z;

        /// <summary>
        /// Sets the transform's rotation at once in this stub, unlike Unity, where MoveRotation
        /// turns the body during the next physics step.
        /// </summary>
        public void MoveRotation(float angle) => transform.rotation = Quaternion.Euler(0f, 0f, angle);
    }

    public abstract class Collider2D : Behaviour
    {
        internal Vector2 center => transform.position;

        /// <summary>
        /// How far the point lies from the shape, 0 inside it.
        /// </summary>
        internal abstract float Distance(Vector2 point);

        /// <summary>
        /// How far along the unit direction from origin the shape begins, 0 from inside, infinity
        /// when the ray misses.
        /// </summary>
        internal abstract float Cast(Vector2 origin, Vector2 direction);

        internal static float BoxDistance(Vector2 point, Vector2 center, Vector2 halfSize)
        {
            float dx = MathF.Max(0f, MathF.Abs(point.x - center.x) - halfSize.x);
            float dy = MathF.Max(0f, MathF.Abs(point.y - center.y) - halfSize.y);
            return MathF.Sqrt(dx * dx + dy * dy);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override float Distance(Vector2 point) => MathF.Max(0f, Vector2.Distance(point, center) - radius);

        internal override float Cast(Vector2 origin, Vector2 direction)
        {
            Vector2 fromCenter = origin - center;
            float b = Vector2.Dot(fromCenter, direction);
            float c = fromCenter.sqrMagnitude - radius * radius;
            if (c <= 0f)
                return 0f;
            float discriminant = b * b - c;
            return b > 0f || discriminant < 0f ? float.PositiveInfinity : -b - MathF.Sqrt(discriminant);
        }
    }

    /// <summary>
    /// Axis-aligned: the transform's rotation is not applied.
    /// </summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override float Distance(Vector2 point) => BoxDistance(point, center, size / 2f);

        internal override float Cast(Vector2 origin, Vector2 direction)
        {
            float near = 0f, far = float.PositiveInfinity;
            float[] start = { origin.x - center.x, origin.y - center.y }, step = { direction.x, direction.y }, half = { size.x / 2f, size.y / 2f };
            for (int axis = 0; axis < 2; axis++)
            {
                if (MathF.Abs(step[axis]) < 1e-8f)
                {
                    if (MathF.Abs(start[axis]) > half[axis])
                        return float.PositiveInfinity;
                    continue;
                }
                float t1 = (-half[axis] - start[axis]) / step[axis], t2 = (half[axis] - start[axis]) / step[axis];
                near = MathF.Max(near, MathF.Min(t1, t2));
                far = MathF.Min(far, MathF.Max(t1, t2));
            }
            return near <= far ? near : float.PositiveInfinity;
        }
    }

    /// <summary>
    /// Carries only the collider and the distance in this stub; Unity's hit also gives the point,
    /// the normal and the fraction along the ray.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }

        /// <summary>
        /// True when something was hit.
        /// </summary>
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    /// <summary>
    /// Gives only the other object and its transform in this stub; Unity's Collision2D also carries
    /// contact points and relative velocity.
    /// </summary>
    public class Collision2D
    {
        internal Collision2D(GameObject other) => gameObject = other;

        public GameObject gameObject { get; }
        public Transform transform => gameObject.transform;
    }

    public static class Physics2D
    {
        private static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        private static IEnumerable<Collider2D> Colliders(int layerMask) =>
            Object.FindObjectsByType<Collider2D>(FindObjectsSortMode.None).Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);

        /// <summary>
        /// The nearest collider on the mask's layers within distance along the ray.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            direction = direction.normalized;
            var nearest = new RaycastHit2D { distance = float.PositiveInfinity };
            foreach (var collider in Colliders(layerMask))
            {
                float d = collider.Cast(origin, direction);
                if (d <= distance && d < nearest.distance)
                    nearest = new RaycastHit2D { collider = collider, distance = d };
            }
            return nearest ? nearest : default;
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask) => Raycast(start, end - start, (end - start).magnitude, layerMask);

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) => Colliders(layerMask).FirstOrDefault(c => c.Distance(point) <= radius);

        /// <summary>
        /// One fixed step: each body moves by its velocity, then each pair of colliders, one at
        /// least with a body, that starts to touch sends OnCollisionEnter2D to both objects.
        /// </summary>
        internal static void Simulate()
        {
            foreach (var body in Object.FindObjectsByType<Rigidbody2D>(FindObjectsSortMode.None))
                body.transform.position += (Vector3)(body.linearVelocity * Time.fixedDeltaTime);

            var colliders = Colliders(~0).ToArray();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || a.GetComponent<Rigidbody2D>() == null && b.GetComponent<Rigidbody2D>() == null || !Touch(a, b))
                        continue;
                    touching.Add((a, b));
                    if (contacts.Contains((a, b)))
                        continue;
                    Collide(a.gameObject, b.gameObject);
                    Collide(b.gameObject, a.gameObject);
                }
            }
            contacts = touching;
        }

        private static void Collide(GameObject self, GameObject other)
        {
            foreach (var behaviour in self.GetComponents<MonoBehaviour>())
                behaviour.Send("OnCollisionEnter2D", new Collision2D(other));
        }

        private static bool Touch(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D circle)
                return b.Distance(circle.center) <= circle.radius;
            if (b is CircleCollider2D other)
                return a.Distance(other.center) <= other.radius;
            var (boxA, boxB) = ((BoxCollider2D)a, (BoxCollider2D)b);
            return Collider2D.BoxDistance(boxA.center, boxB.center, (boxA.size + boxB.size) / 2f) == 0f;
        }
    }
}
