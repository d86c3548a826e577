// Stand-in for Unity's player loop: time, the frame (Start, fixed steps with box contacts, Update,
// coroutines, animators), coroutines and scene loading. Stand-in only: PlayerLoop.RunFrame, which
// the host calls once a frame, and SceneManager.builders, where it registers the code of each scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    public static class PlayerLoop
    {
        const float FixedStep = 0.02f;
        static float fixedTime;
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float until;
        }

        /// <summary>Stand-in only: one frame of 1/60 s unscaled.</summary>
        public static void RunFrame()
        {
            Time.unscaledDeltaTime = 1 / 60f;
            float deltaTime = Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale;
            Time.time += deltaTime;
            foreach (var behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            // Only deltaTime switches to the fixed step for FixedUpdate, and Time.time keeps the
            // frame's value here. Unity instead reports the fixed-step clock from Time.time inside
            // FixedUpdate.
            Time.deltaTime = FixedStep;
            for (fixedTime += deltaTime; fixedTime > FixedStep - 1e-5f; fixedTime -= FixedStep)
            {
                Run("FixedUpdate");
                Physics2D.Step();
            }
            Time.deltaTime = deltaTime;
            Run("Update");
            foreach (var routine in routines.ToList())
                Advance(routine);
            foreach (var animator in Object.FindObjectsOfType<Animator>().Where(a => a.enabled))
                animator.Step();
            Input.touches.Clear();
            Input.keys.Clear();
            foreach (var gone in GameObject.all.Where(g => g.destroyed).ToList())
                gone.transform.parent = null;
            GameObject.all.RemoveAll(g => g.destroyed);
            SceneManager.LoadPending();
        }

        static List<MonoBehaviour> Behaviours() => Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToList();

        static void Run(string message)
        {
            foreach (var behaviour in Behaviours().Where(b => b.started))
                Send(behaviour, message);
        }

        /// <summary>Calls the message, public or private, on every behaviour of the object.</summary>
        internal static void Send(GameObject target, string message, object argument)
        {
            foreach (var behaviour in target.components.OfType<MonoBehaviour>().ToList())
                Send(behaviour, message, argument);
        }

        static void Send(MonoBehaviour behaviour, string message, object argument = null)
        {
            if (behaviour.gameObject.destroyed)
                return;
            var key = (behaviour.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
                messages[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { argument });
        }

        /// <summary>Runs the coroutine to its first yield, as Unity does.</summary>
        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Step(routine);
        }

        static void Advance(Routine routine)
        {
            var waitingOn = routine.body.Current;
            if (routine.owner.gameObject.destroyed)
                routines.Remove(routine);
            else if (!(waitingOn is WaitForSeconds && Time.time < routine.until || waitingOn is AsyncOperation { isDone: false }))
                Step(routine);
        }

        static void Step(Routine routine)
        {
            if (!routine.body.MoveNext())
                routines.Remove(routine);
            else if (routine.body.Current is WaitForSeconds wait)
                routine.until = Time.time + wait.seconds;
        }

        /// <summary>Ends every coroutine and contact of the scene being unloaded.</summary>
        internal static void Clear()
        {
            routines.Clear();
            Physics2D.contacts.Clear();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Stand-in only: the code that builds each scene, by name.</summary>
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static Scene active;
        static (string name, AsyncOperation operation)? pending;

        public static Scene GetActiveScene() => active;

        /// <summary>The load happens at the end of the frame.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            pending = (sceneName, operation);
            return operation;
        }

        /// <summary>
        /// This loads at once: every object and coroutine is gone and the builder has run before
        /// the call returns. Unity completes LoadScene in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            foreach (var gameObject in GameObject.all)
                gameObject.destroyed = true;
            GameObject.all.Clear();
            PlayerLoop.Clear();
            active = new Scene { name = sceneName };
            // A name with no builder throws a KeyNotFoundException here. Unity logs an error
            // instead and loads nothing.
            builders[sceneName]();
        }

        internal static void LoadPending()
        {
            if (pending is var (name, operation))
            {
                pending = null;
                LoadScene(name);
                operation.isDone = true;
            }
        }
    }
}
