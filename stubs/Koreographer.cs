// Stand-in for Koreographer (SonicBloom.Koreo): a song's koreography with event tracks by ID, and the player
// that reports the song's sample position from its AudioSource. Not Koreographer's code: written from the
// game's calls.
using System.Collections.Generic;
using UnityEngine;

namespace SonicBloom.Koreo
{
    public class KoreographyEvent
    {
        public int StartSample;
    }

    public class KoreographyTrack
    {
        public string EventID;
        public List<KoreographyEvent> events = new();
        public List<KoreographyEvent> GetAllEvents() => new(events);
    }

    public class Koreography
    {
        public List<KoreographyTrack> tracks = new();
        public Players.AudioSourcePlayer player;
        public KoreographyTrack GetTrackByID(string eventID) => tracks.Find(t => t.EventID == eventID);
        public int GetLatestSampleTime() => player.SampleTime;
    }

    public class Koreographer : MonoBehaviour
    {
        public static Koreographer Instance { get; private set; }
        public float EventDelayInSeconds;
        public List<Koreography> koreographies = new();
        void Awake() => Instance = this;
        public Koreography GetKoreographyAtIndex(int index) => koreographies[index];
    }
}

namespace SonicBloom.Koreo.Players
{
    /// <summary>Reads the song's position in samples off its AudioSource.</summary>
    public class AudioSourcePlayer
    {
        const int SampleRate = 44100;
        public AudioSource source;
        public int SampleTime => (int)(source.time * SampleRate);
    }
}
