// Stand-in for the Unity engine (not the engine itself): objects, components, transforms, meshes and
// textures, doing their work on the CPU. Host.cs plays the frames.
using System;
using System.Collections.Generic;
using System.Linq;
using N = System.Numerics;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;

        public virtual string name { get; set; }

        /// <summary>
        /// Destroys at once; a destroyed script gets OnDestroy if it had woken.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null || obj._destroyed)
                return;

            obj._destroyed = true;
            obj.OnDestroyed();
        }

        public static void DestroyImmediate(Object obj)
        {
            Destroy(obj);
        }

        public static T FindObjectOfType<T>() where T : Object => Host.Live.OfType<T>().FirstOrDefault();

        internal virtual void OnDestroyed()
        {
        }
    }

    public class ScriptableObject : Object
    {
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            Attach(new Transform());
        }

        public Transform transform => (Transform)_components[0];

        /// <summary>
        /// A RectTransform takes the place of the plain Transform.
        /// </summary>
        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            if (component is Transform)
                Detach(_components[0]);

            Attach(component);
            return component;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// This object's components first, then its children's, depth first.
        /// </summary>
        public T[] GetComponentsInChildren<T>() =>
            _components.OfType<T>().Concat(transform.Children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        private void Attach(Component component)
        {
            component.gameObject = this;
            _components.Insert(component is Transform ? 0 : _components.Count, component);
            Host.Live.Add(component);
        }

        internal void Detach(Component component)
        {
            _components.Remove(component);
            Host.Live.Remove(component);
        }

        internal override void OnDestroyed()
        {
            foreach (var child in transform.Children.ToArray())
                Destroy(child.gameObject);
            foreach (var component in _components.ToArray())
                Destroy(component);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        /// <summary>
        /// A component goes by its object's name.
        /// </summary>
        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal override void OnDestroyed()
        {
            gameObject.Detach(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    /// <summary>
    /// Host.Frame sends Awake, Start and Update to it, and Destroy sends OnDestroy.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;

        internal override void OnDestroyed()
        {
            base.OnDestroyed();
            if (_awoken)
                Host.Send(this, "OnDestroy");
        }
    }

    /// <summary>
    /// Holds a local pose under its parent; world values are worked out through the parents.
    /// </summary>
    public class Transform : Component
    {
        private Transform _parent;
        internal readonly List<Transform> Children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>
        /// Keeps the world position and rotation when the parent changes.
        /// </summary>
        public Transform parent
        {
            get => _parent;
            set
            {
                var worldPosition = position;
                var worldRotation = rotation;
                _parent?.Children.Remove(this);
                _parent = value;
                _parent?.Children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 point)
        {
            var inParent = localPosition + localRotation * Vector3.Scale(localScale, point);
            return _parent == null ? inParent : _parent.TransformPoint(inParent);
        }

        private Vector3 InverseTransformPoint(Vector3 point)
        {
            var inParent = _parent == null ? point : _parent.InverseTransformPoint(point);
            var unscaled = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return Vector3.Scale(unscaled, new Vector3(1f / localScale.x, 1f / localScale.y, 1f / localScale.z));
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public Rect rect { get; private set; }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            rect = axis == Axis.Horizontal ? new Rect(0f, 0f, size, rect.height) : new Rect(0f, 0f, rect.width, size);
        }
    }

    /// <summary>
    /// The first camera stands as the main one. Field of view (60) and clip planes (0.3 to 1000) are
    /// fixed.
    /// </summary>
    public class Camera : Behaviour
    {
        public static Camera main => FindObjectOfType<Camera>();

        public float aspect { get; set; } = 16f / 9f;

        /// <summary>
        /// Camera space looks down its negative Z.
        /// </summary>
        public Matrix4x4 cameraToWorldMatrix => Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1f, 1f, -1f));
        public Matrix4x4 worldToCameraMatrix => cameraToWorldMatrix.inverse;
        public Matrix4x4 projectionMatrix => Matrix4x4.Perspective(60f, aspect, 0.3f, 1000f);
    }

    public class Light : Behaviour
    {
    }

    public class MeshFilter : Component
    {
        private Mesh _sharedMesh;
        private bool _ownsMesh;

        public Mesh sharedMesh
        {
            get => _sharedMesh;
            set
            {
                _sharedMesh = value;
                _ownsMesh = false;
            }
        }

        /// <summary>
        /// The first read copies the shared mesh into one of this filter's own, which replaces it.
        /// </summary>
        public Mesh mesh
        {
            get
            {
                if (!_ownsMesh && _sharedMesh != null)
                {
                    _sharedMesh = new Mesh { vertices = _sharedMesh.vertices, triangles = _sharedMesh.triangles };
                    _ownsMesh = true;
                }

                return _sharedMesh;
            }
        }
    }

    /// <summary>
    /// One sub-mesh of triangles. Reading vertices or triangles gives a copy.
    /// </summary>
    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private int[] _triangles = new int[0];
        private Vector3[] _normals = new Vector3[0];

        public Vector3[] vertices
        {
            get => (Vector3[])_vertices.Clone();
            set => _vertices = (Vector3[])value.Clone();
        }

        public int[] triangles
        {
            get => (int[])_triangles.Clone();
            set => _triangles = (int[])value.Clone();
        }

        public Vector3[] normals => (Vector3[])_normals.Clone();

        public Bounds bounds
        {
            get
            {
                if (_vertices.Length == 0)
                    return new Bounds(Vector3.zero, Vector3.zero);

                var min = _vertices.Aggregate(_vertices[0].Numerics, (m, v) => N.Vector3.Min(m, v.Numerics));
                var max = _vertices.Aggregate(_vertices[0].Numerics, (m, v) => N.Vector3.Max(m, v.Numerics));
                return new Bounds(Vector3.From((min + max) / 2f), Vector3.From(max - min));
            }
        }

        public void Clear()
        {
            _vertices = new Vector3[0];
            _triangles = new int[0];
            _normals = new Vector3[0];
        }

        public void SetVertices(Vector3[] inVertices, int start, int length)
        {
            _vertices = inVertices.Skip(start).Take(length).ToArray();
        }

        /// <summary>
        /// Bounds always follow the vertices here, so calculateBounds changes nothing.
        /// </summary>
        public void SetTriangles(int[] inTriangles, int trianglesStart, int trianglesLength, int subMesh, bool calculateBounds)
        {
            _triangles = inTriangles.Skip(trianglesStart).Take(trianglesLength).ToArray();
        }

        /// <summary>
        /// Each vertex gets the normalized sum of the normals of the triangles that use it.
        /// </summary>
        public void RecalculateNormals()
        {
            var sums = new N.Vector3[_vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                var a = _vertices[_triangles[i]].Numerics;
                var normal = N.Vector3.Cross(_vertices[_triangles[i + 1]].Numerics - a, _vertices[_triangles[i + 2]].Numerics - a);
                for (int k = 0; k < 3; k++)
                    sums[_triangles[i + k]] += normal;
            }

            _normals = sums.Select(s => Vector3.From(s).normalized).ToArray();
        }

        /// <summary>
        /// These meshes carry no texture coordinates, so there is no tangent frame to build.
        /// </summary>
        public void RecalculateTangents()
        {
        }
    }

    public enum TextureFormat
    {
        RGBA32
    }

    public enum TextureWrapMode
    {
        Clamp
    }

    public enum FilterMode
    {
        Bilinear
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; }

        /// <summary>
        /// Row by row from the bottom left.
        /// </summary>
        public void SetPixels(Color[] colors)
        {
            _pixels = (Color[])colors.Clone();
        }

        public Color GetPixel(int x, int y) => _pixels[y * width + x];

        /// <summary>
        /// Would upload the pixels to the GPU; there is none here.
        /// </summary>
        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public bool enableRandomWrite { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    /// <summary>
    /// Serializes the field as a reference, so that it may hold a subclass of an abstract type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeReference : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
}
