// Stand-in for the Unity engine: camera, screen, meshes and raycasts, rendering, animation, sound,
// gizmos and UI text. Nothing is drawn: renderers, animators and gizmos keep what they are given,
// and a sound played is its clip's name written to standard output.
// The camera is a plain one that looks straight down (-y), orthographic: the screen's centre lies
// above the camera's position, and orthographicSize is half the screen's height in world units.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 800;
        public static int height = 600;
        public static bool fullScreen;
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public class Camera : Component
    {
        public float orthographicSize = 5;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        public Ray ScreenPointToRay(Vector3 position)
        {
            float unitsPerPixel = 2 * orthographicSize / Screen.height;
            Vector3 offset = new Vector3(position.x - Screen.width / 2f, 0, position.y - Screen.height / 2f) * unitsPerPixel;
            return new Ray(transform.position + offset, new Vector3(0, -1, 0));
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];

        public void MarkDynamic()
        {
        }

        public void SetVertices(List<Vector3> inVertices)
        {
            vertices = inVertices.ToArray();
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshCollider : Component
    {
        public Mesh sharedMesh;
    }

    public static class Physics
    {
        // The nearest hit on the triangles of the active mesh colliders whose layer is in layerMask.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float nearest = maxDistance;
            bool hit = false;
            foreach (GameObject g in Engine.objects)
            {
                MeshCollider collider = g.GetComponent<MeshCollider>();
                if (collider == null || collider.sharedMesh == null || !g.activeInHierarchy || (layerMask & (1 << g.layer)) == 0)
                    continue;
                Vector3[] v = collider.sharedMesh.vertices;
                int[] tris = collider.sharedMesh.triangles;
                Vector3 p = g.transform.position;
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    float distance = HitDistance(ray, v[tris[i]] + p, v[tris[i + 1]] + p, v[tris[i + 2]] + p);
                    if (distance >= 0 && distance <= nearest)
                    {
                        nearest = distance;
                        hitInfo.point = ray.origin + ray.direction * distance;
                        hit = true;
                    }
                }
            }
            return hit;
        }

        // Distance along the ray to triangle abc, or -1 for a miss.
        static float HitDistance(Ray ray, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 e1 = b - a;
            Vector3 e2 = c - a;
            Vector3 p = Cross(ray.direction, e2);
            float det = Dot(e1, p);
            if (MathF.Abs(det) < 1e-8f)
                return -1;
            Vector3 s = ray.origin - a;
            float u = Dot(s, p) / det;
            Vector3 q = Cross(s, e1);
            float w = Dot(ray.direction, q) / det;
            if (u < 0 || w < 0 || u + w > 1)
                return -1;
            return Dot(e2, q) / det;
        }

        static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    }

    public class MaterialPropertyBlock
    {
        public Dictionary<string, float> floats = new Dictionary<string, float>();
        public Dictionary<string, Vector4[]> vectorArrays = new Dictionary<string, Vector4[]>();

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        // Keeps a copy, as the values go to the material when set.
        public void SetVectorArray(string name, Vector4[] values)
        {
            vectorArrays[name] = (Vector4[])values.Clone();
        }
    }

    public class Renderer : Component
    {
        public MaterialPropertyBlock propertyBlock;

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            propertyBlock = properties;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public bool flipX;
    }

    public class Animator : Component
    {
        public bool logWarnings = true;
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine("sound: " + clip.name);
        }
    }

    public static class Debug
    {
        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }
    }

    // The editor's scene view: what it was asked to draw in the last frame.
    public static class Gizmos
    {
        public static Color color;
        public static List<Vector3> spheres = new List<Vector3>();
        public static List<Ray> rays = new List<Ray>();

        public static void DrawSphere(Vector3 center, float radius)
        {
            spheres.Add(center);
        }

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
            rays.Add(new Ray(from, direction));
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }
}
