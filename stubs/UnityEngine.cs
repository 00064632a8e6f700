// Plain stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement, TMPro):
// only the members that the game's scripts and the example call, and PlayerLoop, which runs the frames.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
    }

    public class GameObject : Object
    {
        private readonly List<Component> m_Components = new List<Component>();

        public GameObject(string _Name)
        {
            name = _Name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        /// <summary>
        /// Unlike Unity, which calls Awake on a new component of an active object at once, this
        /// only registers a MonoBehaviour so its Start and Update begin on the next PlayerLoop.Run.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T _Component = new T { gameObject = this };
            m_Components.Add(_Component);
            if (_Component is MonoBehaviour _Behaviour)
            {
                PlayerLoop.s_Behaviours.Add(_Behaviour);
            }
            return _Component;
        }

        public T GetComponent<T>()
        {
            return m_Components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Only sets the flag: Unity also sends OnEnable or OnDisable and stops the object's
        /// coroutines, while here their waits keep running when the object is inactive.
        /// </summary>
        public void SetActive(bool _Value)
        {
            activeSelf = _Value;
        }

        /// <summary>
        /// A method name no component has is skipped silently here, where Unity by default logs an
        /// error.
        /// </summary>
        public void SendMessage(string _MethodName, object _Value = null)
        {
            foreach (Component _Component in m_Components.ToArray())
            {
                MethodInfo _Method = _Component.GetType().GetMethod(_MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                _Method?.Invoke(_Component, _Method.GetParameters().Length == 0 ? null : new[] { _Value });
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 localEulerAngles;
    }

    public class MonoBehaviour : Component
    {
        internal bool m_Started;

        public void StartCoroutine(IEnumerator _Routine)
        {
            PlayerLoop.Step(_Routine);
        }
    }

    public class WaitForSeconds
    {
        internal float m_Seconds;

        public WaitForSeconds(float _Seconds)
        {
            m_Seconds = _Seconds;
        }
    }

    // Unity's part: one Run is one frame; Clear forgets every object and coroutine, as between scenes.
    public static class PlayerLoop
    {
        internal static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static List<(IEnumerator, WaitForSeconds)> s_Waits = new List<(IEnumerator, WaitForSeconds)>();

        public static void Run(float _DeltaTime)
        {
            Time.deltaTime = _DeltaTime;
            MonoBehaviour[] _Active = s_Behaviours.Where(_b => _b.gameObject.activeSelf).ToArray();
            foreach (MonoBehaviour _Behaviour in _Active.Where(_b => !_b.m_Started))
            {
                _Behaviour.m_Started = true;
                Call(_Behaviour, "Start");
            }
            foreach (MonoBehaviour _Behaviour in _Active)
            {
                Call(_Behaviour, "Update");
            }
            foreach (var _Wait in s_Waits.ToArray())
            {
                _Wait.Item2.m_Seconds -= _DeltaTime;
                if (_Wait.Item2.m_Seconds < 0.001f)
                {
                    s_Waits.Remove(_Wait);
                    Step(_Wait.Item1);
                }
            }
        }

        public static void Clear()
        {
            s_Behaviours.Clear();
            s_Waits.Clear();
            Time.deltaTime = 0;
            SceneManagement.SceneManager.LoadedScene = null;
        }

        internal static void Step(IEnumerator _Routine)
        {
            if (_Routine.MoveNext())
            {
                s_Waits.Add((_Routine, _Routine.Current as WaitForSeconds ?? new WaitForSeconds(0)));
            }
        }

        private static void Call(MonoBehaviour _Behaviour, string _Name)
        {
            _Behaviour.GetType().GetMethod(_Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, System.Type.EmptyTypes)?.Invoke(_Behaviour, null);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float _X, float _Y, float _Z)
        {
            x = _X;
            y = _Y;
            z = _Z;
        }

        public static Vector3 back => new Vector3(0, 0, -1);

        public static Vector3 operator -(Vector3 _A, Vector3 _B) => new Vector3(_A.x - _B.x, _A.y - _B.y, _A.z - _B.z);

        public static Vector3 operator *(Vector3 _A, float _D) => new Vector3(_A.x * _D, _A.y * _D, _A.z * _D);

        public static Vector3 Lerp(Vector3 _A, Vector3 _B, float _T)
        {
            _T = System.Math.Clamp(_T, 0, 1);
            return new Vector3(_A.x + (_B.x - _A.x) * _T, _A.y + (_B.y - _A.y) * _T, _A.z + (_B.z - _A.z) * _T);
        }

        public static float SqrMagnitude(Vector3 _V) => _V.x * _V.x + _V.y * _V.y + _V.z * _V.z;
    }

    public static class Mathf
    {
        public const float PI = (float)System.Math.PI;

        public static float Sin(float _F) => (float)System.Math.Sin(_F);

        public static float Min(float _A, float _B) => System.Math.Min(_A, _B);

        public static int Min(int _A, int _B) => System.Math.Min(_A, _B);

        public static float Ceil(float _F) => (float)System.Math.Ceiling(_F);

        public static int CeilToInt(float _F) => (int)System.Math.Ceiling(_F);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Random
    {
        private static readonly System.Random s_Random = new System.Random();

        public static int Range(int _Min, int _Max) => s_Random.Next(_Min, _Max);

        /// <summary>
        /// The upper bound is never returned here, while Unity's float Range can return it.
        /// </summary>
        public static float Range(float _Min, float _Max) => _Min + (float)s_Random.NextDouble() * (_Max - _Min);
    }

    public class AudioClip : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool isPlaying;
        public readonly List<AudioClip> Played = new List<AudioClip>();

        public void PlayOneShot(AudioClip _Clip)
        {
            Played.Add(_Clip);
        }

        public void Play()
        {
            isPlaying = true;
            Played.Add(clip);
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class BoxCollider2D : Component
    {
        public bool enabled = true;
    }

    public class Collision2D
    {
    }

    public class Animator : Component
    {
        public string State;

        public void PlayInFixedTime(string _StateName)
        {
            State = _StateName;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static string LoadedScene;

        /// <summary>
        /// Only records the name; Unity would unload the current objects, which here keep running
        /// until PlayerLoop.Clear.
        /// </summary>
        public static void LoadScene(string _SceneName)
        {
            LoadedScene = _SceneName;
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public bool interactable = true;
    }

    public class Text : Component
    {
        public string text;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}
