// Stand-in for Unity: Debug, Application, coroutines, and the plain components the scripts hold.
// No audio device: a sound played writes its object's name to standard output.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("error: " + message); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    public static class Application
    {
        /// <summary>
        /// A fixed value here. Unity returns the version set in the player settings.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static event Action quitting;

        /// <summary>
        /// Only raises quitting and nothing stops the frame loop, while Unity's Quit shuts the
        /// player down.
        /// </summary>
        public static void Quit() { quitting?.Invoke(); }

        internal static void Clear() { quitting = null; }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    /// <summary>
    /// Runs at once up to its first yield. null waits a frame, WaitForSeconds that much game time, a
    /// Coroutine until it ends; a nested IEnumerator runs to its end first.
    /// </summary>
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _done;
        private int _yieldFrame;
        private float _resumeTime;
        private Coroutine _waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }

        internal bool isDue
        {
            get { return !_done && Engine._frame > _yieldFrame && Time.time >= _resumeTime && (_waitFor == null || _waitFor._done); }
        }

        internal void Run()
        {
            _waitFor = null;
            while (_stack.Count > 0)
            {
                IEnumerator top = _stack.Peek();
                bool more = top.MoveNext();
                if (_done) return;
                if (!more)
                {
                    _stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _yieldFrame = Engine._frame;
                _resumeTime = top.Current is WaitForSeconds wait ? Time.time + wait._seconds : 0f;
                _waitFor = top.Current as Coroutine;
                return;
            }
            _done = true;
        }
    }

    public class Collider : Component { }

    public class Sprite : Object { }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;

        /// <summary>
        /// Stays true until Stop, since no clip ever ends here. In Unity it turns false when
        /// playback finishes.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("sound: " + name);
        }

        public void Stop() { isPlaying = false; }
    }

    public class AudioLowPassFilter : Behaviour { }
}
