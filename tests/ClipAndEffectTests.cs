/*
 * Checks the named-clip component on a pooled summon and the pop-in and sound of pooled hit
 * effects in a freshly started level. Each test spawns an object through Center.GetObject and
 * captures what it prints with Out. It then advances game time with Run("wait ...") and asserts on
 * clip names, event counters, scale and velocity.
 */
using System.Collections.Generic;
using Animancer;
using UnityEngine;
using Xunit;

/// <summary>Named clips and effects as jialu and the hit effects use them.</summary>
public class ClipAndEffectTests : Play
{
    [Fact]
    public void NamedClipsPlayPerLayerWithTheirEvents()
    {
        GameObject summoned = null;
        Assert.Contains("[anim] jialu: show", Out(() => summoned = Center.GetObject(Center.Player2.Fx[3], Vector3.zero, Quaternion.identity)));
        var clips = summoned.GetComponent<AnimationCollictiones>();
        // No layer has a current clip right after spawning, so the name lookup throws. One short
        // wait later "show" is current.
        Assert.Throws<KeyNotFoundException>(() => clips.CurrentAnimationName());
        Run("wait 0.05");
        Assert.Equal("show", clips.CurrentAnimationName());

        int ended = 0, exited = 0, appended = 0;
        var append = new List<AnimancerEvent> { new(0.5f, () => appended++) };
        // End and the event appended at 0.5 both fire within the 0.6 s wait. Exit fires only when
        // the clip is later left, so exited stays 0.
        clips.GotoAnimtion("back", End: () => ended++, Exit: () => exited++, AppendAction: append);
        Run("wait 0.6");
        Assert.Equal((1, 1, 0), (ended, appended, exited));
        Assert.Equal("back", clips.GetClipName());
        // Going to the clip that is already playing, without Repeat, does not restart it, so ended
        // stays at 1.
        clips.GotoAnimtion("back", End: () => ended++);
        Run("wait 0.6");
        Assert.Equal(1, ended);
        // A replay keeps the clip's appended event once; it does not add it again.
        clips.GotoAnimtion("back", End: () => ended++, AppendAction: append, Repeat: true);
        // Replaying with Repeat leaves the previous play, which runs its Exit callback once.
        Assert.Equal(1, exited);
        Run("wait 0.6");
        Assert.Equal((2, 2), (ended, appended));

        // After layer 0 is removed, the current name reads "none", yet a later GotoAnimtion still
        // plays and prints.
        clips.DeleteAnimationLayer(0);
        Assert.Equal("none", clips.CurrentAnimationName());
        Assert.Contains("[anim] jialu: back", Out(() => clips.GotoAnimtion("back")));
    }

    [Fact]
    public void EffectsPlayTheirSoundAndPopOnEveryEnable()
    {
        GameObject effect = null;
        Assert.Contains("[sound] 火花", Out(() => effect = Center.GetObject(Center.Player2.Fx[0], Vector3.zero, Quaternion.identity)));
        // A fresh effect starts at zero scale with an upward push. After 0.25 s it has grown to
        // about 0.17.
        Assert.Equal(Vector3.zero, effect.transform.localScale);
        Assert.True(effect.GetComponent<Rigidbody2D>().velocity.y > 0);
        Run("wait 0.25");
        Assert.Equal(0.17f, effect.transform.localScale.x, 3);
        Center.PutObject(effect);
        Run("wait 0.05");
        // Put back and taken from the pool again, the effect plays its sound once more, so the
        // sound follows each enable.
        Assert.Contains("[sound] 火花", Out(() => Center.GetObject(Center.Player2.Fx[0], Vector3.zero, Quaternion.identity)));

        var flash = Center.Player2.白光;
        flash.transform.localScale = Vector3.one;
        flash.SetActive(true);
        // The flash resets its scale to 0.1 when it is enabled, whatever scale it had before.
        Assert.Equal(0.1f, flash.transform.localScale.x);
    }
}
