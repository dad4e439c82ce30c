/*
 * Exercises GameCenter's shared services inside the running level: Esc pause and its interplay
 * with Lagframe hit-stops, the scene buttons, the object pool, timed actions and the UI counter.
 * Tests drive input and time with Run commands. They read back Time.timeScale, Time.time, the
 * active scene and the state of pooled objects. The private pool size is changed by reflection to
 * reach the path where put-back objects are destroyed.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>GameCenter's services: pause, scenes, the pool, timed actions, hit-stop, counter.</summary>
public class GameCenterTests : Play
{
    [Fact]
    public void EscPausesContinueResumesAndLaterHitStopsStillEnd()
    {
        // Esc sets timeScale to 0. A second Esc restores it to 1.
        Run("wait 1\ntap escape");
        Assert.Equal(0, Time.timeScale);
        float paused = Time.time;
        Run("wait 1");
        // With timeScale at 0, a one-second wait leaves Time.time unchanged.
        Assert.Equal(paused, Time.time);
        Run("tap escape\nwait 0.1");
        Assert.Equal(1, Time.timeScale);
        // Clicking Continue resumes just as a second Esc does.
        Run("tap escape\nclick Continue\nwait 0.1");
        Assert.Equal(1, Time.timeScale);
        // A 0.05 s hit-stop at scale 0 ends by itself within the 0.1 s wait, and Esc still pauses
        // normally after it.
        Center.Lagframe(0.05f, 0);
        Run("wait 0.1");
        Assert.Equal(1, Time.timeScale);
        Run("tap escape");
        Assert.Equal(0, Time.timeScale);

        // Esc during a hit-stop, not paused, lets time run again.
        Run("click Continue");
        // This 1 s stop at scale 0 is long enough to still be running when Esc is pressed.
        Center.Lagframe(1, 0);
        Run("tap escape");
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void SceneButtonsLoadTheNextLevelRestartOpenThePageQuitAndGoToTheMenu()
    {
        Run("click NextLevel\nwait 0.1");
        Assert.Equal("Level_2", SceneManager.GetActiveScene().name);
        var before = Center;
        // Restart reloads the same scene and builds a new GameCenter, so the earlier reference is
        // no longer the current instance.
        Run("click GameRestart\nwait 0.1");
        Assert.Equal("Level_2", SceneManager.GetActiveScene().name);
        Assert.NotSame(before, Center);
        Assert.Contains("[open] https://space.example/creator", Run("click GotoPelbevexSpace"));
        Run("click QuitGame\nwait 1");
        Assert.True(Engine.QuitRequested);
        // The flag is reset by hand so the quit request does not carry into later tests.
        Engine.QuitRequested = false;
        Run("click GotoMenu\nwait 0.1");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        // The menu has no GameCenter. Pressing F or Esc there neither plays clips nor pauses.
        Assert.False(Center);
        Assert.DoesNotContain("[anim]", Run("tap f\ntap escape"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void PoolReusesPutBackObjectsAndDestroysThoseOverItsSize()
    {
        var prefab = Center.Player2.Fx[0];
        var first = Center.GetObject(prefab, Vector3.zero, Quaternion.identity);
        bool put = false;
        // With a 0.5 s delay, the object stays active until the delay ends. Then it is deactivated
        // and the callback runs.
        Center.PutObject(first, 0.5f, () => put = true);
        Run("wait 0.4");
        Assert.True(first.activeSelf && !put);
        Run("wait 0.2");
        Assert.True(!first.activeSelf && put);
        // The next request for the same prefab reuses that exact object and moves it to the new
        // position.
        Assert.Same(first, Center.GetObject(prefab, Vector3.one, Quaternion.identity));
        Assert.Equal(Vector3.one, first.transform.position);

        // A private pool limit of 0 leaves no room, so the next put-back destroys the object
        // instead of storing it.
        typeof(GameCenter).GetField("PoolObjMaxCount", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Center, 0);
        Center.PutObject(first);
        Run("wait 0.1");
        Assert.False(first);

        Assert.Equal("ScanExplosion", Center.GetObject_Preload_Name("ScanExplosion", Vector3.zero, Quaternion.identity).name);
        Center.GetObject_Preload_Name("ScanExplosion", Vector3.zero, Quaternion.identity);
        // A preloaded name can be taken twice here. The third request throws.
        Assert.Throws<InvalidOperationException>(() => Center.GetObject_Preload_Name("ScanExplosion", Vector3.zero, Quaternion.identity));
        // The object loaded by path carries the last part of that path as its name.
        Assert.Equal("打击", Center.GetObject_Path("Fx/打击", Vector3.zero, Quaternion.identity).name);
    }

    [Fact]
    public void TimedActionsRunEachFrameThenEndOnce()
    {
        int each = 0, end = 0, removed = 0, zeroEach = 0, zeroEnd = 0;
        var timed = Center.AddTimingAction(0.5f, () => each++, () => end++);
        Center.RemoveTimingAction(Center.AddTimingAction(1, () => removed++));
        // A zero-length action ends at once, calling its end callback without ever running its
        // per-frame callback.
        Center.AddTimingAction(0, () => zeroEach++, () => zeroEnd++);
        Run("wait 0.25");
        // At 60 frames per second, 0.25 s gives about 15 per-frame calls, hence the range 14 to
        // 16.
        Assert.InRange(each, 14, 16);
        Assert.Equal((0, 0, 0, 1), (end, removed, zeroEach, zeroEnd));
        // Search matches by value, so a new TimeAction with the same duration, callbacks and begin
        // time finds the stored instance.
        Assert.Same(timed, Center.SearchTimingAction(new TimeAction(0.5f, timed.action, timed.KillAction) { BeginTime = timed.BeginTime }));
        Run("wait 0.3");
        Assert.Equal(1, end);
        // After ending, the action is gone. Its per-frame calls stop near 30, which is 0.5 s at 60
        // per second.
        Assert.Null(Center.SearchTimingAction(timed));
        Assert.InRange(each, 29, 31);
    }

    [Fact]
    public void HitStopRunsTimeAtItsScaleUntilTheUnscaledTimeHasPassed()
    {
        // Time runs at scale 0.1 for 0.2 unscaled seconds. So 0.1 s of real waiting advances
        // Time.time by only 0.01.
        Center.Lagframe(0.2f, 0.1f);
        float start = Time.time;
        Run("wait 0.1");
        Assert.Equal(0.1f, Time.timeScale);
        Assert.Equal(0.01f, Time.time - start, 3);
        Run("wait 0.15");
        // By 0.25 s the 0.2 s stop has passed and the scale is back to 1.
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void CounterTextCountsUp()
    {
        // Each click adds one to the counter text, starting from 0.
        Run("click UI_F_AddPlayerCount");
        Assert.Equal("1", Text("CatchPlayerCount"));
        Run("click UI_F_AddPlayerCount");
        Assert.Equal("2", Text("CatchPlayerCount"));
    }
}
