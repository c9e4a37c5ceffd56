// Stand-in for Unity's cameras and physics queries: Camera with its screen and viewport rays,
// sphere colliders, layer masks and Physics.Raycast, which intersects a ray with the colliders.
using System;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest active, enabled collider on the mask's layers that the ray enters within
        /// maxDistance. A ray that starts inside a collider does not hit it.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool found = false;
            foreach (GameObject go in Engine.Live())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (SphereCollider sphere in go.GetComponents<SphereCollider>())
                {
                    if (!sphere.enabled) continue;
                    Vector3 center = go.transform.position + go.transform.rotation * sphere.center;
                    Vector3 offset = ray.origin - center;
                    float b = Vector3.Dot(offset, ray.direction);
                    float c = offset.sqrMagnitude - sphere.radius * sphere.radius;
                    float discriminant = b * b - c;
                    if (c <= 0f || discriminant < 0f) continue;
                    float distance = -b - (float)Math.Sqrt(discriminant);
                    if (distance < 0f || distance > maxDistance || (found && distance >= hitInfo.distance)) continue;
                    found = true;
                    hitInfo = new RaycastHit { collider = sphere, distance = distance };
                }
            }
            return found;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>
        /// The first active, enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.Live())
                {
                    if (!go.activeInHierarchy || go.tag != "MainCamera") continue;
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled) return camera;
                }
                return null;
            }
        }

        private float TanHalfFov => (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        private float Aspect => (float)Screen.width / Screen.height;

        public Ray ViewportPointToRay(Vector3 position)
        {
            var local = new Vector3((2f * position.x - 1f) * TanHalfFov * Aspect, (2f * position.y - 1f) * TanHalfFov, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }

        public Ray ScreenPointToRay(Vector3 position) =>
            ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, 0f));

        /// <summary>
        /// Pixels from the bottom left of the screen; z is the depth in front of the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float x = (local.x / (local.z * TanHalfFov * Aspect) + 1f) * 0.5f * Screen.width;
            float y = (local.y / (local.z * TanHalfFov) + 1f) * 0.5f * Screen.height;
            return new Vector3(x, y, local.z);
        }
    }
}
