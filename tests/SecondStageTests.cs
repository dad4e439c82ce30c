/*
 * Covers the stage after the song. Player2 takes over, moves and fights the 恶魔兽 waves, and summons
 * 暴龙兽 and jialu with K. It takes hits until it explodes and reaches the results screen. Most tests
 * start from SecondStage, which leaves only the 水 obstacle and waits 13 s so that the song stage
 * is over.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The second stage: Player2 against the waves.</summary>
public class SecondStageTests : Play
{
    /// <summary>
    /// The enemy list is read from the scene on each access, so inactive, pooled enemies are left
    /// out.
    /// </summary>
    static 恶魔兽[] Enemies => Object.FindObjectsOfType<恶魔兽>();

    [Fact]
    public void AfterTheSongControlPassesToPlayer2AndAWaveComes()
    {
        SecondStage();
        // The car stays in its Change state but is disabled, while Player2 and its touch controls
        // are switched on.
        Assert.Equal("Change", State(Center.Player));
        Assert.False(Center.Player.enabled);
        Assert.True(Center.Player2.enabled);
        Assert.True(Center.Player2.AndroidControl.activeSelf);
        Assert.Equal(3.5f, Map.MapSpeed);
        // The road runs at speed 3.5 with three 泥路 pieces laid. The first wave arrives within 5 s
        // with its summon sound and sets the level text to 1.
        Assert.Equal(3, Object.FindObjectsOfType<Collider2D>().Count(c => c.name == "泥路"));
        Assert.Empty(Enemies);
        Assert.Contains("[sound] 召唤", Run("wait 5"));
        Assert.Single(Enemies);
        Assert.Equal("level:1", Text("分数"));
    }

    [Fact]
    public void Player2MovesJumpsAndLandsWithItsShadowOnTheGround()
    {
        SecondStage();
        var player = Center.Player2.transform;
        Run("press d\nwait 0.5\nrelease d");
        // Holding d for 0.5 s from x = -11 at 4 units per second ends near x = -9.
        Assert.Equal(-11 + 4 * 0.5f, player.position.x, 1);
        Run("tap space\nwait 0.3");
        Assert.Equal("jump", State(player));
        Assert.True(player.position.y > -2);
        Run("wait 1.5");
        Assert.Equal("standrun", State(player));
        // After landing, the body is back at y = -3 and its shadow is at -4 + 0.3 = -3.7.
        Assert.Equal(-3, player.position.y, 2);
        Assert.Equal(-4 + 0.3f, ((Transform)Field(Center.Player2, "shadow")).position.y, 2);
        float x = player.position.x;
        // A punch locks movement, so holding d during it leaves x unchanged.
        Run("tap j\npress d\nwait 0.2\nrelease d");
        Assert.Equal(x, player.position.x);
    }

    [Fact]
    public void PunchesHurtThenKillTheEnemyAndTheNextWaveComes()
    {
        SecondStage();
        while (Enemies.Length == 0 || Enemies[0].transform.position.x > -10.75f) Run("wait 0.1");
        // The loop waits until the first enemy has walked into punching range, at x ≤ -10.75.
        var enemy = Enemies[0];
        var printed = Run("tap j\nwait 0.3");
        // The trailing newline keeps this from matching the second punch's 打拳_2. The first punch
        // only hurts the enemy.
        Assert.Contains("[sound] 打拳\n", printed);
        Assert.Contains("[anim] 恶魔兽: hurt", printed);
        Assert.Contains("[anim] Player2: attack_1", printed);
        Assert.True(enemy.gameObject.activeSelf);
        // A second punch inside the combo window kills the enemy. A 0.1 hit-stop follows, the
        // enemy count drops to 0 and the enemy leaves the scene.
        printed = Run("wait 0.3\ntap j\nwait 0.2");
        Assert.Contains("[sound] 打拳_2", printed);
        Assert.Contains("[anim] Player2: attack_2", printed);
        Assert.Equal(0.1f, Time.timeScale);
        Assert.Equal(0, Map.恶魔兽数量);
        Assert.False(enemy.gameObject.activeSelf);
        Run("wait 6");
        // Six seconds later the next wave has raised the level to 2.
        Assert.Equal("level:2", Text("分数"));
    }

    [Fact]
    public void EnemyHitsKnockPlayer2BackUntilItExplodesAndTheResultsShow()
    {
        SecondStage();
        // Left alone for 11 s, the enemy reaches Player2 and hits it. Health drops and Player2 is
        // pushed left of its start at -11.
        var printed = Run("wait 11");
        Assert.Contains("[sound] 打铁", printed);
        Assert.Contains("[anim] Player2: getattack", printed);
        Assert.True(Center.Player2.HealthBar.value < 1);
        Assert.True(Center.Player2.transform.position.x < -11);

        // A large negative delta empties health at once. Player2 is hidden, an explosion effect
        // spawns and music stops, and the results appear between 1.9 and 2.1 s later.
        Center.Player2.Dodelta(-1000);
        Assert.False(Center.Player2.gameObject.activeSelf);
        Assert.Contains(Object.FindObjectsOfType<FX>(), fx => fx.name == "ExplosionFireballSharpFire");
        Assert.False(Center.Music.enabled);
        Run("wait 1.9");
        Assert.False(Ui("游戏结束").activeSelf);
        Run("wait 0.2");
        Assert.True(Ui("游戏结束").activeSelf);
    }

    [Fact]
    public void K_Summons暴龙兽Then加鲁鲁兽WhichShootsAndReturnsToThePool()
    {
        SecondStage();
        Run("wait 5");
        var flash = Center.Player2.白光;
        // The first K shows the flash and 暴龙兽. The camera shakes within 0.1 s and the flash goes
        // off again.
        var printed = Run("tap k");
        Assert.True(flash.activeSelf);
        Assert.NotEmpty(Object.FindObjectsOfType<暴龙兽>());
        Assert.Contains("[camera] shake", printed + Run("wait 0.1"));
        Assert.False(flash.activeSelf);

        // A second K brings out a single jialu within 1.1 s, with its head more than 1.2 above its
        // root.
        Run("tap k\nwait 1.1");
        var summoned = Assert.Single(Object.FindObjectsOfType<jialu>());
        Assert.True(((Transform)Field(summoned, "head")).position.y > summoned.transform.position.y + 1.2f);
        // The jialu fires with its shooting sound and is then deactivated back into the pool.
        Assert.Contains("[sound] 射击", Run("wait 1.6"));
        Assert.False(summoned.gameObject.activeSelf);
        // A K right after that does not bring the flash back. After a 0.5 s pause, further presses
        // summon the same pooled jialu again.
        Run("tap k");
        Assert.False(flash.activeSelf);
        Assert.Contains("[anim] jialu: show", Run("wait 0.5\ntap k\ntap k\nwait 0.1"));
        Assert.True(summoned.gameObject.activeSelf);
    }

    [Fact]
    public void AfterOverTimePlayer2WalksOnAndTheResultsKeepTheBestScore()
    {
        // A stored best of 5 beats this run's 1, so the results show 5. After AddScore(9) and
        // GamePass, both the text and the stored value read 9.
        PlayerPrefs.SetInt("历史", 5);
        Only("水");
        // OverTime is lowered to 13 so the stage ends early. Player2 then walks on 30 units from
        // -11.
        Center.召唤器.OverTime = 13;
        Run("wait 19");
        Assert.Equal(-11 + 30, Center.Player2.transform.position.x, 1);
        Assert.True(Ui("游戏结束").activeSelf);
        Assert.Equal("1", Text("总分"));
        Assert.Equal("5", Text("历史"));
        Center.AddScore(9);
        Center.UIFUNCTION_GamePass();
        Assert.Equal("9", Text("历史"));
        Assert.Equal(9, PlayerPrefs.GetInt("历史"));
    }
}
