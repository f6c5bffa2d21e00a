// Stand-in for the Unity engine's player loop, which the start drives; not part of Unity's API.
// Frames run in simulated game time, with no sleeping on the clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const double frameTime = 0.02;
        public static int frameCount { get; private set; }
        public static double time => frameCount * frameTime;

        internal static readonly List<GameObject> scene = new List<GameObject>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<(Object target, double time)> destroys = new List<(Object, double)>();

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public double time;
        }

        /// <summary>Empties the scene, as before a scene is loaded.</summary>
        public static void Reset()
        {
            scene.Clear();
            started.Clear();
            routines.Clear();
            destroys.Clear();
            frameCount = 0;
        }

        /// <summary>Takes an object and its children out of the running scene, as a prefab asset.</summary>
        public static void Prefab(GameObject root)
        {
            scene.Remove(root);
            foreach (var child in root.transform.children) Prefab(child.gameObject);
        }

        /// <summary>Runs frames until the given game time has passed.</summary>
        public static void Wait(float seconds)
        {
            var end = time + seconds - frameTime / 2;
            do Frame(); while (time < end);
        }

        /// <summary>A key is held down for one frame.</summary>
        public static void PressKey()
        {
            Input.anyKey = true;
            Frame();
            Input.anyKey = false;
        }

        /// <summary>A click on the button, as the event system hands it on.</summary>
        public static void Click(UI.Button button) => Run(() => button.OnPointerClick(new EventSystems.PointerEventData()));

        public static void Frame()
        {
            frameCount++;
            var behaviours = scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (var behaviour in behaviours)
                if (!behaviour.destroyed && started.Add(behaviour)) Call(behaviour, "Start");
            foreach (var behaviour in behaviours)
                if (!behaviour.destroyed) Call(behaviour, "Update");

            foreach (var routine in routines.ToList())
            {
                if (routine.owner.destroyed) routines.Remove(routine);
                else if (routine.frame <= frameCount && routine.time <= time) Step(routine);
            }

            foreach (var destroy in destroys.Where(d => d.time <= time).ToList())
            {
                destroys.Remove(destroy);
                DestroyNow(destroy.target);
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Step(routine);
        }

        // Runs the coroutine to its next yield and sets when it resumes.
        static void Step(Routine routine)
        {
            bool more = false;
            Run(() => more = routine.body.MoveNext());
            if (!more)
            {
                routines.Remove(routine);
                return;
            }
            routine.frame = frameCount + 1;
            routine.time = time + ((routine.body.Current as WaitForSeconds)?.seconds ?? 0f);
        }

        internal static void Destroy(Object target, float delay) => destroys.Add((target, time + delay));

        static void DestroyNow(Object target)
        {
            if (target is null || target.destroyed) return;
            target.destroyed = true;
            if (target is MonoBehaviour behaviour) Call(behaviour, "OnDestroy");
            if (target is GameObject gameObject)
            {
                foreach (var child in gameObject.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var component in gameObject.components) component.destroyed = true;
                foreach (var script in gameObject.components.OfType<MonoBehaviour>()) Call(script, "OnDestroy");
                gameObject.transform.parent = null;
                scene.Remove(gameObject);
            }
            else if (target is Component component)
            {
                component.gameObject.components.Remove(component);
            }
        }

        static void Call(MonoBehaviour behaviour, string message) =>
            Run(() => behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(behaviour, null));

        // A script's exception is logged, as Unity logs it, and the game goes on.
        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                var inner = exception is TargetInvocationException ? exception.InnerException : exception;
                Console.WriteLine(inner.GetType().Name + ": " + inner.Message);
            }
        }
    }
}
