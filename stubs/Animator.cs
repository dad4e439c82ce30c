// Stand-in for Unity's Animator. The host gives each Animator its clips: name, length, the animation events
// (time, method, optional string argument) that call methods on the scripts of its object, what the clip
// switches on or off while it plays (Unity's curves), and the state that follows it (the controller's
// exit transition). Play keeps and prints the state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [Serializable]
        public class Clip
        {
            public string name, next;
            public float length = 1;
            public List<Event> events = new();
            public List<Switch> switches = new();
        }

        [Serializable]
        public class Event
        {
            public float time;
            public string method, argument;
        }

        /// <summary>Sets a GameObject active, or a Behaviour enabled, while the clip plays.</summary>
        [Serializable]
        public class Switch
        {
            public Object target;
            public bool on;
        }

        public List<Clip> clips = new();
        Clip current;
        float time;
        bool ended;

        public string State => current?.name;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (current?.name == stateName && float.IsNegativeInfinity(normalizedTime)) return;
            Finish();
            current = clips.FirstOrDefault(c => c.name == stateName) ?? new Clip { name = stateName };
            time = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime * current.length;
            ended = false;
            Console.WriteLine($"[anim] {name}: {stateName}");
            foreach (var s in current.switches) Apply(s.target, s.on);
        }

        void Finish()
        {
            if (current == null || ended) return;
            ended = true;
            foreach (var s in current.switches) Apply(s.target, !s.on);
        }

        static void Apply(Object target, bool on)
        {
            if (target is GameObject go) go.SetActive(on);
            else if (target is Behaviour b) b.enabled = on;
        }

        void Update()
        {
            if (current == null || ended) return;
            var playing = current;
            float before = time;
            time = Math.Min(time + Time.deltaTime, playing.length);
            bool atEnd = time >= playing.length;
            foreach (var e in playing.events.Where(e => e.time >= before && (e.time < time || atEnd)).ToList())
            {
                Engine.SendToObject(gameObject, e.method, e.argument);
                if (current != playing) return;
            }
            if (!atEnd) return;
            Finish();
            if (playing.next != null) Play(playing.next);
        }
    }
}
