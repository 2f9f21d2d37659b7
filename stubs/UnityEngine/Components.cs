// Stands in for Unity's engine: the plain components of the scene (physics body, colliders, renderers, mesh,
// camera, sound) and the UI's text and image. They hold their values; the frame loop moves bodies, and sound
// prints each clip played.
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 velocity;
        public bool isKinematic;

        public void AddForce(Vector3 force) => velocity += force * (Time.deltaTime / mass);
    }

    public class Collider : Component { }

    public class Collision
    {
        public Transform transform;
    }

    public class PolygonCollider2D : Component
    {
        public Vector2[] points = new Vector2[0];
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer { }

    public class Sprite : Object { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public bool flipX;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            triangles = new int[0];
        }

        public void MarkDynamic() { }
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Camera : Component
    {
        public float orthographicSize = 5;

        // (0,0) to (1,1) span the orthographic view around the camera, at the screen's aspect.
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            float height = orthographicSize * 2, width = height * Screen.width / Screen.height;
            return transform.TransformPoint(new Vector3((p.x - 0.5f) * width, (p.y - 0.5f) * height, p.z));
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (clip == null) return;
            isPlaying = true;
            Console.WriteLine("Play " + clip.name);
        }

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip oneShot) => Console.WriteLine("PlayOneShot " + oneShot.name);
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        public float fillAmount = 1;
    }
}
