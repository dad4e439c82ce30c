using Animancer;

/// <summary>
/// A clip and the name that AnimationCollictiones plays it by.
/// </summary>
[System.Serializable]
public class MyClipTransition
{
    public string Name;
    public ClipTransition Clip;
}
