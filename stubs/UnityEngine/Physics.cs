// Stand-in for Unity's physics: sphere colliders at their transforms, raycasts, overlap tests
// and trigger messages. Rigidbodies keep their velocity as data and do not move.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public bool detectCollisions = true;

        /// <summary>
        /// The velocity changes at once, by the amount one fixed step would give, unlike Unity,
        /// which applies added forces and torques during the next physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocity += Change(force, mode);
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => angularVelocity += Change(torque, mode);

        Vector3 Change(Vector3 f, ForceMode mode) => mode switch
        {
            ForceMode.Impulse => f / mass,
            ForceMode.Force => f / mass * Time.fixedDeltaTime,
            ForceMode.Acceleration => f * Time.fixedDeltaTime,
            _ => f,
        };
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform => collider.attachedRigidbody != null ? collider.attachedRigidbody.transform : collider.transform;
    }

    public static class Physics
    {
        internal static readonly Dictionary<SphereCollider, HashSet<SphereCollider>> touching = new Dictionary<SphereCollider, HashSet<SphereCollider>>();

        static IEnumerable<SphereCollider> Colliders() =>
            Engine.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<SphereCollider>()).Where(c => c.enabled);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            float best = maxDistance;
            foreach (SphereCollider c in Colliders())
            {
                Vector3 toCentre = c.transform.position - ray.origin;
                if (toCentre.magnitude <= c.radius) continue;
                float along = Vector3.Dot(toCentre, ray.direction);
                float offSq = toCentre.magnitude * toCentre.magnitude - along * along;
                if (along < 0 || offSq > c.radius * c.radius) continue;
                float distance = along - (float)Math.Sqrt(c.radius * c.radius - offSq);
                if (distance > best) continue;
                best = distance;
                hitInfo = new RaycastHit { collider = c, distance = distance, point = ray.origin + ray.direction * distance };
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Colliders().Where(c => Vector3.Distance(c.transform.position, position) <= c.radius + radius).ToArray();

        /// <summary>Sends OnTriggerEnter/OnTriggerExit to a trigger's scripts as other colliders come and go.</summary>
        internal static void UpdateTriggers()
        {
            List<SphereCollider> all = Colliders().ToList();
            foreach (SphereCollider trigger in all.Where(c => c.isTrigger))
            {
                if (!touching.TryGetValue(trigger, out HashSet<SphereCollider> before)) touching[trigger] = before = new HashSet<SphereCollider>();
                // No Rigidbody is needed on either collider, unlike Unity, which raises trigger
                // events only when at least one of the two has one; colliders that share a root
                // never count as touching.
                var now = all.Where(c => c != trigger && c.transform.root != trigger.transform.root
                    && Vector3.Distance(c.transform.position, trigger.transform.position) <= c.radius + trigger.radius).ToHashSet();
                foreach (SphereCollider entered in now.Where(c => !before.Contains(c))) SendToScripts(trigger, "OnTriggerEnter", entered);
                foreach (SphereCollider left in before.Where(c => !now.Contains(c) && !c.destroyed)) SendToScripts(trigger, "OnTriggerExit", left);
                touching[trigger] = now;
            }
        }

        static void SendToScripts(Collider trigger, string message, Collider other)
        {
            // Only the trigger's enabled scripts get the message, unlike Unity, which also sends
            // it to the other collider's object and to disabled scripts.
            foreach (MonoBehaviour mb in trigger.gameObject.components.OfType<MonoBehaviour>().Where(m => m.enabled).ToList()) Engine.Send(mb, message, other);
        }
    }
}
