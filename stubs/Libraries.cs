// Stand-ins for three asset-store libraries: MasterAudio (DarkTonic.MasterAudio) prints the sound it plays,
// ProCamera2D (Com.LuisPedroFonseca.ProCamera2D) prints a camera shake, and TextMeshPro (TMPro) prints the
// text it shows. Not their code: written from the game's calls.
using System;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio
    {
        public static void PlaySound(string sType, float volumePercentage = 1, float? pitch = null, float delaySoundTime = 0, string variationName = null, double? timeToSchedulePlay = null) =>
            Console.WriteLine($"[sound] {sType}");

        public static void PlaySound3DAtVector3(string sType, Vector3 sourcePosition) =>
            Console.WriteLine($"[sound] {sType} at {sourcePosition}");
    }
}

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2D : MonoBehaviour { }

    public class ShakePreset : UnityEngine.Object { }

    public class ProCamera2DShake : MonoBehaviour
    {
        public void Shake(ShakePreset preset) => Console.WriteLine($"[camera] shake {preset?.name}");
    }
}

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        string shown = "";
        public string text
        {
            get => shown;
            set { shown = value; Console.WriteLine($"[ui] {name}: {value}"); }
        }
    }
}
