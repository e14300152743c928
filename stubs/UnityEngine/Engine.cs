// Stand-in for the Unity engine, which can't run here: the frame step, scene loading, time,
// keys and the player settings that the scripts touch. Engine and Input.SetKey are the host's
// side, which Unity keeps to itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> m_scene = new List<GameObject>();
        internal static readonly List<Coroutine> m_coroutines = new List<Coroutine>();
        internal static readonly List<Object> m_toDestroy = new List<Object>();
        internal static bool m_building;
        internal static int m_sceneToLoad = -1;
        internal static double m_levelTime;
        private static Action[] m_scenes;


        public static int frameCount { get; private set; }

        public static bool hasQuit { get; internal set; }


        /// <summary>
        /// Takes the builders of the scenes by index, clears time, keys and quitting, and loads
        /// scene 0.
        /// </summary>
        public static void Start(params Action[] _scenes)
        {
            m_scenes = _scenes;
            hasQuit = false;
            Time.timeScale = 1f;
            Input.Reset();
            Load(0);
        }


        /// <summary>
        /// One frame: Start where due, Update on active objects, the music, the coroutines, then
        /// what was destroyed or loaded during the frame.
        /// </summary>
        public static void Step(float _frameTime)
        {
            frameCount++;
            Time.deltaTime = _frameTime * Time.timeScale;
            m_levelTime += Time.deltaTime;

            Component[] components = m_scene.Where(_go => _go.activeInHierarchy).SelectMany(_go => _go.m_components).ToArray();
            MonoBehaviour[] scripts = components.OfType<MonoBehaviour>().ToArray();
            foreach (MonoBehaviour script in scripts.Where(_s => !_s.m_started))
            {
                script.m_started = true;
                script.Call("Start");
            }

            foreach (MonoBehaviour script in scripts)
                script.Call("Update");

            foreach (AudioSource source in components.OfType<AudioSource>())
                source.Advance(_frameTime);

            foreach (Coroutine coroutine in m_coroutines.ToArray())
            {
                // A coroutine stopped earlier in this pass is no longer listed.
                if (m_coroutines.Contains(coroutine) && (!coroutine.m_owner || !coroutine.Advance()))
                    m_coroutines.Remove(coroutine);
            }

            // What OnDestroy destroys goes in the same pass.
            for (int i = 0; i < m_toDestroy.Count; i++)
                m_toDestroy[i].Kill();
            m_toDestroy.Clear();

            Input.Reset(false);
            if (m_sceneToLoad >= 0)
                Load(m_sceneToLoad);
        }


        /// <summary>
        /// Destroys every scene object, builds the scene anew and awakes it. Assets persist.
        /// </summary>
        private static void Load(int _index)
        {
            foreach (GameObject go in m_scene.ToArray())
                go.Kill();

            m_coroutines.Clear();
            m_toDestroy.Clear();
            m_sceneToLoad = -1;
            m_levelTime = 0;
            Time.deltaTime = 0f;

            m_building = true;
            m_scenes[_index]();
            m_building = false;
            Awake(m_scene.SelectMany(_go => _go.m_components).ToArray());
        }


        internal static void Awake(IEnumerable<Object> _objects)
        {
            foreach (MonoBehaviour script in _objects.OfType<MonoBehaviour>().Where(_s => !_s.m_awoken))
            {
                script.m_awoken = true;
                script.Call("Awake");
            }
        }
    }


    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float timeScale { get; set; } = 1f;

        public static float timeSinceLevelLoad => (float)Engine.m_levelTime;
    }


    public enum KeyCode
    {
        Escape, Space
    }


    public static class Input
    {
        private static readonly HashSet<KeyCode> m_held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> m_before = new HashSet<KeyCode>();


        public static bool GetKeyDown(KeyCode _key)
        {
            return m_held.Contains(_key) && !m_before.Contains(_key);
        }


        public static bool GetKeyUp(KeyCode _key)
        {
            return !m_held.Contains(_key) && m_before.Contains(_key);
        }


        /// <summary>
        /// The host holds a key down or lets it go, from the next frame on.
        /// </summary>
        public static void SetKey(KeyCode _key, bool _down)
        {
            if (_down)
                m_held.Add(_key);
            else
                m_held.Remove(_key);
        }


        /// <summary>
        /// Keys held now count as held before in the next frame; at a start every key is let go.
        /// </summary>
        internal static void Reset(bool _releaseAll = true)
        {
            if (_releaseAll)
                m_held.Clear();

            m_before.Clear();
            m_before.UnionWith(m_held);
        }
    }


    public static class Application
    {
        public static int targetFrameRate { get; set; }


        public static void Quit()
        {
            Engine.hasQuit = true;
        }
    }


    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }


    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }


    public static class Debug
    {
        /// <summary>
        /// To the log (standard error), not to the screen.
        /// </summary>
        public static void Log(object _message)
        {
            Console.Error.WriteLine(_message);
        }
    }


    public sealed class SerializeField : Attribute
    {
    }


    public sealed class HideInInspector : Attribute
    {
    }
}


namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene loads at the end of this frame.
        /// </summary>
        public static void LoadScene(int _sceneBuildIndex)
        {
            Engine.m_sceneToLoad = _sceneBuildIndex;
        }
    }
}
