// Stand-in for the game engine (UnityEngine): the camera, picking, meshes, materials, textures,
// immediate-mode GUI and sound, with only the members that the game calls. The renderer is not
// rebuilt: nothing is drawn or heard, and GUI keeps what OnGUI drew in the last frame.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// A perspective camera looking along its forward axis.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }

        float TanHalf { get { return Mathf.Tan(fieldOfView * Mathf.PI / 360); } }
        float Aspect { get { return (float)Screen.width / Screen.height; } }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float x = v.x / (v.z * TanHalf * Aspect);
            float y = v.y / (v.z * TanHalf);
            return new Vector3((x + 1) / 2 * Screen.width, (y + 1) / 2 * Screen.height, v.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 v = new Vector3((p.x * 2 / Screen.width - 1) * TanHalf * Aspect, (p.y * 2 / Screen.height - 1) * TanHalf, 1);
            return new Ray(transform.position, transform.rotation * v);
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.MaxValue, -1); }

        /// <summary>
        /// The nearest box of an active object, on a layer in the mask, that the ray meets.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit();
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out RaycastHit h, maxDistance) && (!found || h.distance < hit.distance))
                {
                    hit = h;
                    found = true;
                }
            }
            return found;
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit();
            return false;
        }
    }

    public class Collider : Component
    {
        public virtual bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// Meets the box in its own space, where its faces are the planes of each axis.
        /// </summary>
        public override bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            Vector3 s = transform.lossyScale;
            if (Mathf.Abs(s.x * s.y * s.z) < 1e-6f)
            {
                return false;
            }
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Vector3 o = inv * (ray.origin - transform.position);
            Vector3 d = inv * ray.direction;
            float[] origin = { o.x / s.x - center.x, o.y / s.y - center.y, o.z / s.z - center.z };
            float[] dir = { d.x / s.x, d.y / s.y, d.z / s.z };
            float[] half = { size.x / 2, size.y / 2, size.z / 2 };
            float near = float.MinValue, far = float.MaxValue;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(dir[i]) < 1e-9f)
                {
                    if (Mathf.Abs(origin[i]) > half[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-half[i] - origin[i]) / dir[i], t2 = (half[i] - origin[i]) / dir[i];
                if (Math.Min(t1, t2) > near)
                {
                    near = Math.Min(t1, t2);
                    axis = i;
                }
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > far || near < 0 || near > maxDistance)
            {
                return false;
            }
            float sign = dir[axis] > 0 ? -1 : 1;
            Vector3 n = axis == 0 ? new Vector3(sign, 0, 0) : axis == 1 ? new Vector3(0, sign, 0) : new Vector3(0, 0, sign);
            hit.collider = this;
            hit.distance = near;
            hit.point = ray.GetPoint(near);
            hit.normal = transform.rotation * n;
            return true;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer
    {
        Material material_;
        bool ownMaterial;

        /// <summary>
        /// The renderer's own copy of its material, made on the first read.
        /// </summary>
        public Material material
        {
            get
            {
                if (!ownMaterial)
                {
                    material_ = new Material(material_);
                    ownMaterial = true;
                }
                return material_;
            }
            set
            {
                material_ = value;
                ownMaterial = true;
            }
        }

        /// <summary>
        /// The box round the object's unit mesh, as its transform places it.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.position, Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = transform.TransformPoint(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f));
                    b.Encapsulate(new Bounds(corner, Vector3.zero));
                }
                return b;
            }
        }

        internal override Component Clone()
        {
            var r = (MeshRenderer)base.Clone();
            r.ownMaterial = false;
            return r;
        }
    }

    public class MeshFilter : Component
    {
        Mesh mesh_;

        /// <summary>
        /// The filter's own copy of the cube mesh, made on the first read.
        /// </summary>
        public Mesh mesh
        {
            get
            {
                if (mesh_ == null)
                {
                    mesh_ = new Mesh();
                }
                return mesh_;
            }
        }

        internal override Component Clone()
        {
            var f = (MeshFilter)base.Clone();
            f.mesh_ = null;
            return f;
        }
    }

    /// <summary>
    /// A cube's mesh: four corners to a face, each with its texture point.
    /// </summary>
    public class Mesh : Object
    {
        Vector2[] uv_ = new Vector2[24];

        public Vector2[] uv
        {
            get { return (Vector2[])uv_.Clone(); }
            set { uv_ = (Vector2[])value.Clone(); }
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;

        public Material() { }

        public Material(Material source)
        {
            if (source != null)
            {
                color = source.color;
                mainTexture = source.mainTexture;
                name = source.name;
            }
        }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public class GUISkin : Object
    {
        public readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

        public GUIStyle GetStyle(string name) { return styles[name]; }
    }

    /// <summary>
    /// Immediate-mode GUI, measured from the top left of the screen. A button is pressed when
    /// the pointer is let go inside it.
    /// </summary>
    public static class GUI
    {
        public static GUISkin skin;
        public static Color color = Color.white;
        public static int depth;
        internal static readonly List<string> drawn = new List<string>();

        public static void DrawTexture(Rect position, Texture image) { }

        public static void Label(Rect position, string text) { drawn.Add("label " + position + ": " + text); }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            drawn.Add("button " + position + ": " + text);
            Vector3 p = Input.mousePosition;
            return Input.GetButtonUp("Fire1") && position.Contains(new Vector2(p.x, Screen.height - p.y));
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public class AudioClip : Object { }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    /// <summary>
    /// A silent source: it keeps whether it plays, and for how loud and where, but makes no sound.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, panStereo;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { isPlaying = true; }
        public void PlayOneShot(AudioClip clip) { }
    }

    /// <summary>
    /// Reads a file address.
    /// </summary>
    public class WWW
    {
        public readonly string text;

        public WWW(string url) { text = File.ReadAllText(new Uri(url).LocalPath); }
    }
}
