// Stand-in for the Unity engine: MonoBehaviour with its coroutines and Invoke, time, input, screen
// and logging, written from the scripts that call them and shared/ENGINE.md.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this, routine = routine };
            Host.coroutines.Add(co);
            Host.Advance(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine) => routine.done = true;

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in Host.coroutines) if (co.routine == routine) co.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (var co in Host.coroutines) if (co.owner == (object)this) co.done = true;
        }

        public void Invoke(string methodName, float time) => Host.invokes.Add((this, methodName, Host.time + time));

        public void CancelInvoke() => Host.invokes.RemoveAll(call => call.owner == (object)this);

        public static void print(object message) => Console.WriteLine(message);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done, realtime;
        internal double until;
        internal int frame;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public enum KeyCode { None, W, A, S, D, T, Space, LeftControl, LeftShift, Escape, Mouse0, Mouse1 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        internal static float scroll;

        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && before.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        /// <summary>
        /// Any other axis name reads 0 here, while Unity reads input for defined axes such as
        /// Horizontal and throws ArgumentException for names that are not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scroll : 0;
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1920 by 1080 here, while Unity reports the real window or display
        /// size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}
