// Stand-in for the Unity engine: the frame loop that Unity runs by itself. Here the host program
// calls FrameLoop.RunFrame once a frame with that frame's delta time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class FrameLoop
    {
        private class Routine
        {
            public IEnumerator Body;
            public MonoBehaviour Owner;
            public string Name;
            public object Wait;
            public int Frame;
            public double Time;
        }

        private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static int frame;
        private static double time;

        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();

        /// <summary>
        /// True while a coroutine waits on a web request that it sent.
        /// </summary>
        public static bool IsRequestInFlight
        {
            get { return routines.Exists(r => r.Wait is AsyncOperation); }
        }

        /// <summary>
        /// One frame: Start for each new behaviour on an active object, then Update, then the
        /// coroutines whose wait is over.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            frame++;
            time += deltaTime;
            UnityEngine.Time.deltaTime = deltaTime;
            foreach (MonoBehaviour behaviour in Behaviours.ToArray())
            {
                if (behaviour.gameObject.activeInHierarchy && started.Add(behaviour))
                {
                    Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours.ToArray())
            {
                if (behaviour.gameObject.activeInHierarchy && started.Contains(behaviour))
                {
                    Call(behaviour, "Update");
                }
            }
            foreach (Routine routine in routines.ToArray())
            {
                // A routine stopped earlier in this frame is no longer in the list.
                if (IsOver(routine) && routines.Remove(routine))
                {
                    Step(routine);
                }
            }
        }

        internal static void StartRoutine(IEnumerator body, MonoBehaviour owner = null, string name = null)
        {
            Step(new Routine { Body = body, Owner = owner, Name = name });
        }

        internal static void StopRoutines(MonoBehaviour owner, string name)
        {
            routines.RemoveAll(r => r.Owner == owner && r.Name == name);
        }

        private static bool IsOver(Routine routine)
        {
            if (routine.Frame == frame)
            {
                return false;
            }
            WaitForSeconds seconds = routine.Wait as WaitForSeconds;
            if (seconds != null)
            {
                return time - routine.Time >= seconds.Seconds;
            }
            AsyncOperation operation = routine.Wait as AsyncOperation;
            return operation == null || operation.isDone;
        }

        private static void Step(Routine routine)
        {
            try
            {
                if (routine.Body.MoveNext())
                {
                    routine.Wait = routine.Body.Current;
                    routine.Frame = frame;
                    routine.Time = time;
                    routines.Add(routine);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
        }

        private static void Call(MonoBehaviour behaviour, string methodName)
        {
            MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try
            {
                if (method != null)
                {
                    method.Invoke(behaviour, null);
                }
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    /// <summary>
    /// Done once the request behind it has its answer, which comes on another thread.
    /// </summary>
    public class AsyncOperation
    {
        private volatile bool done;

        public bool isDone
        {
            get { return done; }
            internal set { done = value; }
        }
    }
}
