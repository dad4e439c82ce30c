/*
 * Extends Animancer's NamedAnimancerComponent with a clip table keyed by name and built from the
 * inspector list. It also records which clip name each layer last played, so GotoAnimtion skips a
 * replay unless Repeat is set. Awake fills the table and starts the first list entry; later calls
 * look clips up by name and attach exit, end and extra events to the state that Play returns.
 */
using Animancer;
using System.Collections.Generic;
using UnityEngine.Events;

public class AnimationCollictiones : NamedAnimancerComponent
{
    public List<MyClipTransition> GetClips;
    /// <summary>
    /// Built in Awake. When two list entries share a name, the first one is kept because later
    /// duplicates are skipped.
    /// </summary>
    Dictionary<string, ClipTransition> AllClips;

    /// <summary> <inheritdoc/> </summary>
    protected override void Awake()
    {
        base.Awake();
        AllClips = new Dictionary<string, ClipTransition>();
        foreach (var CT in GetClips)
        {
            if (!AllClips.ContainsKey(CT.Name))
            {
                AllClips.Add(CT.Name, CT.Clip);
            }
        }
        // With an empty list nothing plays, since index 0 would be out of range.
        if (GetClips.Count > 0)
        {
            Play(GetAniamtionClip(0));
        }

    }

    public ClipTransition GetAniamtionClip(int index)
    {

        return GetClips[index].Clip;
    }
    public ClipTransition GetAniamtionClip(string clipName)
    {

        return AllClips[clipName];
    }
    /// <summary>
    /// Holds the last name requested for each layer. A layer missing here was never played through
    /// GotoAnimtion, and reading it throws KeyNotFoundException.
    /// </summary>
    private Dictionary<int, string> NowAnimationName = new Dictionary<int, string>();
    public string CurrentAnimationName(int layer = 0)
    {
        return NowAnimationName[layer];
    }
    public string GetClipName(int layer = 0)
    {
        return GetAniamtionClip(NowAnimationName[layer]).Name;
    }
    public void ACTION_GotoAnimtion(string Name)
    {
        GotoAnimtion(Name);
    }
    public void GotoAnimtion(string Name, int layer = 0, float Fade = 0.15f, FadeMode fadeMode = FadeMode.FromStart, UnityAction End = null, UnityAction Exit = null, List<AnimancerEvent> AppendAction = null, bool Repeat = false)
    {


        // Plays only when the layer has no recorded name, has a different one, or Repeat is set.
        // For example, calling with the same name twice on layer 0 plays it once.
        if ((!NowAnimationName.ContainsKey(layer) || NowAnimationName[layer] != Name) | Repeat)
        {
            if (!NowAnimationName.ContainsKey(layer))
            {
                NowAnimationName.Add(layer, Name);

            }
            NowAnimationName[layer] = Name;
            var play = Layers[layer].Play(GetAniamtionClip(NowAnimationName[layer]), Fade, fadeMode);
            if (Exit != null)
            {
                ExitEvent.Register(play, () => { Exit?.Invoke(); });
            }
            if (AppendAction != null)
            {

                // Each appended event is named "noname_{i}", so replaying the clip does not add it
                // again.
                for (int i = 0; i < AppendAction.Count; i++)
                {
                    string key = string.Format("noname_{0}", i);
                    if (play.Events.IndexOf(key) == -1)
                    {
                        play.Events.SetName(play.Events.Add(AppendAction[i]), key);
                    }
                }
            }
            if (End != null)
            {
                play.Events.OnEnd = () => { End.Invoke(); };
            }

        }
    }

    /// <summary>
    /// Destroys every state on the layer and sets its record to "none", so a later GotoAnimtion
    /// with a real clip name plays again.
    /// </summary>
    public void DeleteAnimationLayer(int layer)
    {
        Layers[layer].DestroyStates();
        if (NowAnimationName.ContainsKey(layer))
        {
            NowAnimationName[layer] = "none";

        }



    }

}
