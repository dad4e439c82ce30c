/*
 * Covers the first stage, where the car meets obstacles timed to the song's beats and the F key
 * makes the matching move. Tests narrow MapSpawn's obstacle list with Only, so every beat brings
 * the same obstacle. They then wait to land on beats and check positions, animator states, sounds
 * and Player2's health. The last test sets boss skills by hand and spawns a 恶魔兽 near the car.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The first stage: the car on the song's beats.</summary>
public class SongStageTests : Play
{
    /// <summary>
    /// Inactive, pooled obstacles are not returned.
    /// </summary>
    static obstacle[] Obstacles => Object.FindObjectsOfType<obstacle>();

    [Fact]
    public void EachBeatBringsAnObstacleSpawnDelayLaterUntilTheSongEnds()
    {
        Only("水");
        Run("wait 2.45");
        Assert.Empty(Obstacles);
        Run("wait 0.15");
        Assert.True(Center.Music.time > 2.5f);
        var first = Assert.Single(Obstacles);
        Assert.Equal("水", first.name);
        // By 2.6 s the song has passed 2.5, and exactly one 水 has come between x = 0 and x = 0.76.
        Assert.InRange(first.transform.position.x, 0, 0.76f);

        // Beat 8 s would now bring its obstacle at 10.5 s, after EndSample (10 s): none comes.
        Map.SpawnDelay = 2.5f;
        // Over the next 8.1 s the song ends, noOver is cleared and every obstacle has scrolled
        // past x = -10.
        Run("wait 8.1");
        Assert.False(Center.召唤器.noOver);
        Assert.All(Obstacles, o => Assert.True(o.transform.position.x < -10));

        // A lead-in set in the inspector holds the song back for that long.
        Engine.BuildScene += name => Object.FindObjectsOfType<召唤器>()[0].leadInTime = 1;
        Assert.DoesNotContain("Music plays", Run("click GameRestart\nwait 0.9"));
        Assert.Contains("[music] Music plays from 0", Run("wait 0.2"));
    }

    [Theory]
    [InlineData("石头", "Destroy", "")]
    [InlineData("悬崖", "FootCar", "[sound] 踢")]
    [InlineData("水", "WaterCross", "[sound] 踩水")]
    public void FireMakesTheMoveThatTheNextObstacleNames(string obstacleName, string move, string sound)
    {
        Only(obstacleName);
        Run("wait 3.1");
        // After 3.1 s the first obstacle is close. Holding f plays that obstacle's sound (none for
        // 石头) and its move, and shows 光芒 while f is held.
        Assert.Contains(sound, Run("press f\nwait 0.1"));
        Assert.Equal(move, State(Center.Player));
        Assert.True(Center.Player.光芒.activeSelf);
        Run("release f");
        Assert.False(Center.Player.光芒.activeSelf);
        Assert.DoesNotContain("[anim]", Run("tap f"));

        Run("wait 1.5");
        // A handled obstacle leaves Player2 at its full 1000 health.
        Assert.Equal(1000f, Field(Center.Player2, "Health"));
    }

    [Theory]
    [InlineData("石头", "trip_", 0f)]
    [InlineData("悬崖", "pit", 0f)]
    [InlineData("水", "Water", 1000f)]
    public void AnObstacleThatMeetsTheCarHasItsEffect(string obstacleName, string clip, float health)
    {
        Only(obstacleName);
        // Unhandled, the obstacle reaches the car by 3.8 s with a camera shake. 石头 and 悬崖 drop
        // Player2 to 0 health and hide it, while 水 only plays Water.
        Assert.Contains("[camera] shake", Run("wait 3.8"));
        Assert.StartsWith(clip, State(Center.Player));
        Assert.Equal(health, Field(Center.Player2, "Health"));
        Assert.Equal(health > 0, Center.Player2.gameObject.activeSelf);
    }

    [Fact]
    public void RoadIsLaidAheadScrollsAndIsPooledFarBehind()
    {
        Collider2D[] Roads() => Object.FindObjectsOfType<Collider2D>().Where(c => c.name == "路").ToArray();
        var first = Roads().OrderBy(r => r.transform.position.x).First().transform;
        float x = first.position.x;
        Run("wait 1");
        // In one second the road drifts 8 × 8 × 0.1 = 6.4 units left.
        Assert.Equal(x - 8 * 8 * 0.1f, first.position.x, 1);
        // New road pieces are laid beyond x = 12.
        Assert.True(Roads().Max(r => r.transform.position.x) > -8 + 20);
        Run("wait 8");
        // Pieces that pass x = -59 are taken back into the pool.
        Assert.All(Roads(), r => Assert.True(r.transform.position.x > -8 - 50 - 1));
    }

    [Fact]
    public void BossSkillsReflectAndDashAtTheBoss()
    {
        var car = Center.Player;
        // With skill 3, f makes the car reflect: the tap plays Beat_Back_4 and sets Reflect.
        Map.恶魔兽Skill.Add(3);
        Assert.Contains("Beat_Back_4", Run("wait 0.1\ntap f\nwait 0.6"));
        Assert.True(car.Reflect);

        Map.恶魔兽Skill[0] = 4;
        // With skill 4 and a 恶魔兽 placed 10 left of and 8 above the spawn point, f becomes a dash.
        // It gives a punch sound, a shake and a ScanExplosion, and the car ends back at its spawn
        // in Run.
        Center.恶魔兽 = Center.GetObject(Map.恶魔兽_.M_Gameobjct, car.SpawnPos.position + new Vector3(-10, 8), Quaternion.identity).GetComponent<恶魔兽>();
        var printed = Run("wait 0.1\ntap f\nwait 0.25");
        Assert.Contains("[sound] 打拳_", printed);
        Assert.Contains("[camera] shake", printed);
        Assert.Contains(Object.FindObjectsOfType<FX>(), fx => fx.name == "ScanExplosion");
        Run("wait 0.3");
        Assert.Equal("Run", State(car));
        Assert.Equal(0, Vector2.Distance(car.transform.position, car.SpawnPos.position), 2);
    }
}
