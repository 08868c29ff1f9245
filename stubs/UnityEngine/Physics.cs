// Stand-in for Unity's physics, camera and particles: colliders are axis-aligned boxes; the camera
// looks straight down at a 600 x 960 pixel screen, 80 pixels a unit; particles play for a duration.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public Vector3 size;
        public bool isTrigger;

        internal bool Overlaps(Collider o)
        {
            Vector3 a = transform.position, b = o.transform.position;
            return Enumerable.Range(0, 3).All(i => Math.Abs(a[i] - b[i]) * 2 <= size[i] + o.size[i]);
        }

        // How far along the ray it enters the box, or Infinity for a miss.
        internal float Enter(Ray ray)
        {
            float near = 0, far = Mathf.Infinity;
            for (int i = 0; i < 3; i++)
            {
                float lo = transform.position[i] - size[i] / 2 - ray.origin[i], hi = lo + size[i], d = ray.direction[i];
                if (d != 0)
                {
                    near = Math.Max(near, Math.Min(lo / d, hi / d));
                    far = Math.Min(far, Math.Max(lo / d, hi / d));
                }
                else if (lo > 0 || hi < 0)
                {
                    return Mathf.Infinity;
                }
            }
            return near <= far ? near : Mathf.Infinity;
        }
    }

    public static class Physics
    {
        /// <summary>
        /// A ray that starts inside a box hits it at distance 0 here, while Unity skips colliders
        /// that contain the origin.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            var d = Object.FindObjectsOfType<Collider>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0)
                .Select(c => c.Enter(ray)).DefaultIfEmpty(Mathf.Infinity).Min();
            hit = new RaycastHit { point = ray.origin + ray.direction * d };
            return d <= maxDistance && d < Mathf.Infinity;
        }
    }

    public class Camera : Component
    {
        /// <summary>
        /// The first camera found, whatever its tag; Unity gives the first enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault();

        public Ray ScreenPointToRay(Vector3 p)
        {
            var c = transform.position;
            return new Ray(new Vector3(c.x + (p.x - 300) / 80, c.y, c.z + (p.y - 480) / 80), new Vector3(0, -1, 0));
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position;
            return new Vector3((w.x - c.x) * 80 + 300, (w.z - c.z) * 80 + 480, c.y - w.y);
        }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1;
        internal float stopAt = -1;

        public bool isPlaying => stopAt >= 0;

        public void Play() => stopAt = Time.time + duration;
    }
}
