// A plain stand-in for the Unity engine: 2D physics, the camera, sprites and sound, written from the calls
// the game's scripts and the example make. It is not Unity's code: there is no renderer and no sound device.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Collider2D : Behaviour { }

    public class CircleCollider2D : Collider2D
    {
        /// <summary>
        /// In world units.
        /// </summary>
        public float radius = 0.5f;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        /// <summary>
        /// Fills results with the enabled colliders on active objects in the layers of the mask that the ray
        /// meets within distance, nearest first, one it starts inside too; returns how many it filled.
        /// </summary>
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
        {
            Vector2 along = direction.normalized;
            List<KeyValuePair<float, Collider2D>> hits = new List<KeyValuePair<float, Collider2D>>();
            foreach (CircleCollider2D c in Enabled())
            {
                if (((1 << c.gameObject.layer) & layerMask) == 0) { continue; }
                Vector2 toCentre = (Vector2)c.transform.position - origin;
                float ahead = Vector2.Dot(toCentre, along);
                float aside = toCentre.sqrMagnitude - ahead * ahead;
                float r2 = c.radius * c.radius;
                if (toCentre.sqrMagnitude <= r2)
                {
                    hits.Add(new KeyValuePair<float, Collider2D>(0, c));
                }
                else if (aside <= r2)
                {
                    float enter = ahead - (float)System.Math.Sqrt(r2 - aside);
                    if (enter >= 0 && enter <= distance) { hits.Add(new KeyValuePair<float, Collider2D>(enter, c)); }
                }
            }
            int count = 0;
            foreach (KeyValuePair<float, Collider2D> hit in hits.OrderBy(h => h.Key).Take(results.Length))
            {
                results[count++] = new RaycastHit2D { collider = hit.Value };
            }
            return count;
        }

        internal static List<CircleCollider2D> Enabled()
        {
            return SceneManager.Live<CircleCollider2D>().Where(c => c.enabled).ToList();
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color = Color.white;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    /// <summary>
    /// An orthographic camera looking down z at a screen of pixelWidth by pixelHeight.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public int pixelWidth = 1920;
        public int pixelHeight = 1080;

        /// <summary>
        /// The first enabled camera of the scene.
        /// </summary>
        public static Camera main
        {
            get { return SceneManager.Live<Camera>().FirstOrDefault(c => c.enabled); }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = position - transform.position;
            float height = orthographicSize * 2;
            float width = height * pixelWidth / pixelHeight;
            return new Vector3((local.x / width + 0.5f) * pixelWidth, (local.y / height + 0.5f) * pixelHeight, local.z);
        }
    }

    /// <summary>
    /// A sound with a name and nothing in it.
    /// </summary>
    public class AudioClip : Object { }

    /// <summary>
    /// Plays nothing aloud; it keeps the names of the clips it was asked to play, in order.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public readonly List<string> played = new List<string>();

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            played.Add(clip == null ? "" : clip.name);
        }

        public void Stop() { isPlaying = false; }
    }
}
