// Stand-in for the Unity engine's physics: not Unity's code. Colliders are axis-aligned boxes of
// BoxCollider.size times the local scale; there are no rigid bodies.
using System;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide,
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public class Collider : Component
    {
        public bool isTrigger;

        internal virtual Vector3 Size => Vector3.zero;

        private float Half(int axis) => Size[axis] * transform.localScale[axis] / 2;

        /// <summary>Touching edges don't overlap.</summary>
        internal bool Overlaps(Collider other)
        {
            for (var axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(transform.position[axis] - other.transform.position[axis]) >= Half(axis) + other.Half(axis)) return false;
            }
            return true;
        }

        /// <summary>Where along the ray the box is entered, or -1 when it isn't, or it holds the origin.</summary>
        internal float Enter(Vector3 origin, Vector3 direction, float maxDistance)
        {
            float near = 0, far = maxDistance;
            var inside = true;
            for (var axis = 0; axis < 3; axis++)
            {
                var min = transform.position[axis] - Half(axis);
                var max = transform.position[axis] + Half(axis);
                inside &= origin[axis] > min && origin[axis] < max;
                if (direction[axis] == 0)
                {
                    if (origin[axis] < min || origin[axis] > max) return -1;
                    continue;
                }
                var t1 = (min - origin[axis]) / direction[axis];
                var t2 = (max - origin[axis]) / direction[axis];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return inside || near > far ? -1 : near;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override Vector3 Size => size;
    }

    public static class Physics
    {
        /// <summary>The nearest active collider on the ray, skipping one that holds the origin.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = new RaycastHit { distance = maxDistance };
            foreach (var box in Engine.Active<Collider>())
            {
                if (box.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
                var distance = box.Enter(origin, direction, maxDistance);
                if (distance >= 0 && (hitInfo.collider is null || distance < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = box, distance = distance };
                }
            }
            return !(hitInfo.collider is null);
        }
    }
}
