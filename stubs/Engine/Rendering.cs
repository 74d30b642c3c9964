// Stand-in for the Unity engine's cameras, lights, renderers, meshes, textures, Gizmos and Debug:
// they keep the values the scripts set and draw nothing. The camera maps the screen to the world
// for a top-down orthographic view.
using System;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public bool allowHDR = true;
        public RenderTexture targetTexture;

        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        public void Render() { }

        // Screen x and y map to world x and z around the camera; orthographicSize is half the
        // screen height in world units.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = 2 * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y - p.z, c.z + (p.y - Screen.height / 2f) * unit);
        }
    }

    public class Light : Behaviour
    {
        public float range = 10;
        public Color color = Color.white;
    }

    public class Projector : Behaviour
    {
        public float fieldOfView = 60;
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        public float startWidth, endWidth;
        Vector3[] points = new Vector3[0];

        public int positionCount => points.Length;
        public Vector3 GetPosition(int index) => points[index];
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public void SetVertexCount(int count) => Array.Resize(ref points, count);

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }
    }

    public class TextMesh : Component
    {
        public string text;
        public Color color = Color.white;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
        }

        public void RecalculateNormals() { }
    }

    public enum TextureFormat { RGB24 = 3 }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { }

        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        /// <summary>
        /// This returns no bytes, whereas Unity returns the texture encoded as PNG.
        /// </summary>
        public byte[] EncodeToPNG() => new byte[0];
    }

    public class RenderTexture : Object
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth) { }
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public static class Debug
    {
        /// <summary>
        /// Besides the console, each message is kept in Host.log, which the tests read; Unity has
        /// no such list.
        /// </summary>
        public static void Log(object message)
        {
            Host.log.Add(message?.ToString());
            Console.WriteLine(message);
        }

        public static void DrawRay(Vector3 start, Vector3 dir) { }
    }
}
