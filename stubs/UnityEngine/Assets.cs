// Stand-in for the Unity engine, which can't run here: materials, meshes, the camera and the
// audio source, holding the values that a renderer and a sound card would use. Nothing is drawn
// or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();


        public Color color { get; set; } = Color.white;


        public void SetFloat(int _nameID, float _value)
        {
            m_floats[_nameID] = _value;
        }


        public float GetFloat(int _nameID)
        {
            return m_floats.GetValueOrDefault(_nameID);
        }
    }


    public static class Shader
    {
        private static readonly Dictionary<string, int> m_ids = new Dictionary<string, int>();


        public static int PropertyToID(string _name)
        {
            if (!m_ids.TryGetValue(_name, out int id))
                m_ids[_name] = id = m_ids.Count + 1;
            return id;
        }
    }


    public class Mesh : Object
    {
        internal MeshFilter m_owner;

        /// <summary>
        /// One entry per vertex; the player's quad lists bottom-left, top-right, bottom-right,
        /// top-left.
        /// </summary>
        public Vector3[] vertices;
        public Vector2[] uv;


        public void SetUVs(int _channel, List<Vector2> _uvs)
        {
            uv = _uvs.ToArray();
        }


        internal Mesh CopyFor(MeshFilter _owner)
        {
            Mesh copy = (Mesh)MemberwiseClone();
            copy.m_owner = _owner;
            return copy;
        }
    }


    public class MeshFilter : Component
    {
        public Mesh sharedMesh;


        /// <summary>
        /// The first call hands this filter its own copy of the shared mesh.
        /// </summary>
        public Mesh mesh
        {
            get
            {
                if (sharedMesh.m_owner != this)
                    sharedMesh = sharedMesh.CopyFor(this);
                return sharedMesh;
            }
        }
    }


    public class MeshRenderer : Component
    {
        public Material sharedMaterial;
    }


    public class Camera : Component
    {
        /// <summary>
        /// The scene's first camera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.m_scene)
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera)
                        return camera;
                }
                return null;
            }
        }
    }


    public class AudioClip : Object
    {
        public AudioClip(float _length)
        {
            length = _length;
        }


        public float length { get; }
    }


    public class AudioSource : Component
    {
        public AudioClip clip;
        public float pitch = 1f;


        public float time { get; private set; }

        public bool isPlaying { get; private set; }


        public void Play()
        {
            time = 0f;
            isPlaying = clip != null;
        }


        /// <summary>
        /// Play time runs at unscaled frame time times pitch, until the clip ends.
        /// </summary>
        internal void Advance(float _frameTime)
        {
            if (!isPlaying)
                return;

            time += _frameTime * pitch;
            isPlaying = time < clip.length;
        }
    }
}
