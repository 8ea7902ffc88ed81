using System.Linq;
using UnityEngine;
using Xunit;

public class SlipTests
{
    [Fact]
    public void ThePlayerSpawnedOnTheOverworld_FacesTheSpawnsYawOf180()
    {
        Play.InOverworld();
        Assert.Equal(180f, Play.Player.transform.rotation.eulerAngles.y, 1);
    }

    [Fact]
    public void NoMobIsLeftWithinTheSafeRadiusOfTheDropPoint()
    {
        Play.InDungeon(seed: 2);
        Vector3 drop = Play.Player.transform.position;
        float safeRadius = 4 * 4;
        var mobs = EngineHost.Objects.Where(go => go.GetComponent<Mob_EntityClass>() != null).ToList();
        Assert.NotEmpty(mobs);
        Assert.All(mobs, mob => Assert.True(
            Vector3.Distance(mob.transform.position, new Vector3(drop.x, 30, drop.z)) > safeRadius,
            $"{mob.name} at {mob.transform.position} is within the safe radius of {drop}"));
    }
}
