// Stand-in for Animancer: named clip transitions played on layers. A playing state advances each frame in
// scaled time, fires its events as their normalized time is passed and OnEnd once at its end, and calls its
// exit callbacks when another state replaces it on the layer. The events belong to the transition, so what
// is added to them stays for its later plays. Not Animancer's code: written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Animancer
{
    public enum FadeMode { FromStart }

    [Serializable]
    public class ClipTransition
    {
        public string Name;
        public float length = 1;
        internal readonly AnimancerState.Sequence Events = new();
    }

    public class AnimancerEvent
    {
        public readonly float normalizedTime;
        public readonly Action callback;
        public AnimancerEvent(float normalizedTime, Action callback)
        {
            this.normalizedTime = normalizedTime;
            this.callback = callback;
        }
    }

    public class AnimancerState
    {
        public class Sequence
        {
            internal readonly List<(AnimancerEvent e, string name)> events = new();
            public Action OnEnd { get; set; }
            public int Add(AnimancerEvent e)
            {
                events.Add((e, null));
                return events.Count - 1;
            }
            public void SetName(int index, string name) => events[index] = (events[index].e, name);
            public int IndexOf(string name) => events.FindIndex(x => x.name == name);
        }

        public readonly ClipTransition Clip;
        public Sequence Events => Clip.Events;
        internal Action exit;
        float time;
        bool ended;

        internal AnimancerState(ClipTransition clip) => Clip = clip;

        internal void Step(AnimancerLayer layer, float dt)
        {
            if (ended) return;
            float before = time / Clip.length;
            time = Math.Min(time + dt, Clip.length);
            float now = time / Clip.length;
            foreach (var (e, _) in Events.events.Where(x => x.e.normalizedTime >= before && (x.e.normalizedTime < now || now >= 1)).ToList())
            {
                e.callback();
                if (layer.current != this) return;
            }
            if (now < 1) return;
            ended = true;
            Events.OnEnd?.Invoke();
        }
    }

    public static class ExitEvent
    {
        public static void Register(AnimancerState state, Action callback) => state.exit += callback;
    }

    public class AnimancerLayer
    {
        internal AnimancerState current;
        internal Component owner;

        public AnimancerState Play(ClipTransition transition, float fadeDuration, FadeMode mode)
        {
            Console.WriteLine($"[anim] {owner.name}: {transition.Name}");
            var replaced = current;
            current = new AnimancerState(transition);
            replaced?.exit?.Invoke();
            return current;
        }

        public void DestroyStates() => current = null;
    }

    public class NamedAnimancerComponent : MonoBehaviour
    {
        public class LayerList
        {
            internal readonly List<AnimancerLayer> layers = new();
            internal Component owner;
            public AnimancerLayer this[int index]
            {
                get
                {
                    while (layers.Count <= index) layers.Add(new AnimancerLayer { owner = owner });
                    return layers[index];
                }
            }
        }

        public LayerList Layers { get; }

        public NamedAnimancerComponent() => Layers = new LayerList { owner = this };

        protected virtual void Awake() { }

        public AnimancerState Play(ClipTransition transition) => Layers[0].Play(transition, 0, FadeMode.FromStart);

        void Update()
        {
            foreach (var layer in Layers.layers.ToList())
                layer.current?.Step(layer, Time.deltaTime);
        }
    }
}
