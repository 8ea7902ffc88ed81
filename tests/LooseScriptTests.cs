/*
 * Adds components by hand to new objects in a running overworld, then checks what they build or
 * how they move over a number of frames. Private inspector fields are filled by name with Set.
 * Results are read back from EngineHost.Objects, renderers and transforms.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

// Scripts put on an object in the running game: two that no scene of the game holds, and a mob with
// its inspector fields left empty.
public class LooseScriptTests
{
    [Fact]
    public void NoiseGridgeneration_LaysATenByTenGridColouredByPerlinNoise()
    {
        Game game = Play.InOverworld();
        new GameObject("NoiseGrid").AddComponent<NoiseGridgeneration>();
        game.Run("wait 1");
        // Every object named Cube is counted, so the grid must create exactly 100 of them and the
        // scene must hold no other Cube.
        var cubes = EngineHost.Objects.Where(go => go.name == "Cube").ToList();
        Assert.Equal(100, cubes.Count);
        foreach (GameObject cube in cubes)
        {
            // Cubes are 1.5 apart, so dividing a position by 1.5 and rounding gives the grid
            // index. For example, a cube at x 3.0 has index 2 and samples the noise at 13.2 on
            // that axis.
            int x = (int)System.Math.Round(cube.transform.position.x / 1.5f), z = (int)System.Math.Round(cube.transform.position.z / 1.5f);
            bool dark = Mathf.PerlinNoise((x + 42) * 0.3f, (z + 42) * 0.3f) > 0.5f;
            Assert.Equal(dark ? Color.black : Color.white, cube.GetComponent<Renderer>().material.color);
        }
        // Both colours must appear, so a grid of one colour fails.
        Assert.Contains(cubes, c => c.GetComponent<Renderer>().material.color.Equals(Color.black));
        Assert.Contains(cubes, c => c.GetComponent<Renderer>().material.color.Equals(Color.white));
    }

    [Fact]
    public void Mob_MovementClass_ChasesThePlayer_AndStopsWithin2PlusTheAttackRange()
    {
        Game game = Play.InOverworld();
        var mob = new GameObject("Mob");
        mob.transform.position = new Vector3(12, 1, 0);
        var agent = mob.AddComponent<NavMeshAgent>();
        var entity = mob.AddComponent<Mob_EntityClass>();
        entity.Set("_thisMobsData", ScriptableObject.CreateInstance<MobData>()).Set("_thisMobsAnimator", mob.GetComponent<Animator>())
            .Set("_damageOutlineData", ScriptableObject.CreateInstance<OutlineData>()).Set("_mobNavAgent", agent);
        var movement = mob.AddComponent<Mob_MovementClass>();
        // While movement is off for two frames, the mob must not report the player in range.
        movement.MovementEnabled(false);
        game.Run("wait 2");
        Assert.False(movement.PlayerInRange);
        movement.MovementEnabled(true);

        game.Run("wait 30");
        // Starting at x 12, thirty frames of chasing must bring the mob below 11.5.
        Assert.True(mob.transform.position.x < 11.5f);
        game.Run("wait 240");
        float distance = Vector3.Distance(mob.transform.position, Play.Player.transform.position);
        // The mob then stops between 3.4 and 3.5 units from the player rather than reaching it,
        // and reports the player in range.
        Assert.InRange(distance, 3.4f, 3.5f);
        Assert.True(mob.GetComponent<Mob_MovementClass>().PlayerInRange);
    }

    [Fact]
    public void AMob_WithNoAgentOrOutlineDataAssigned_TakesTheDefaultOutline_AndWaitsForItsAgent()
    {
        Game game = Play.InOverworld();
        var mob = new GameObject("Mob");
        mob.transform.position = new Vector3(4, 1, 0);
        // Only the data and the animator are set; the agent and the outline data are left empty.
        mob.AddComponent<Mob_EntityClass>().Set("_thisMobsData", ScriptableObject.CreateInstance<MobData>())
            .Set("_thisMobsAnimator", mob.GetComponent<Animator>());
        game.Run("wait 30");
        Assert.DoesNotContain(EngineHost.Lines, line => line.StartsWith("[exception]"));
        // The outline falls back to a width of 5, and with no agent the mob stays where it was
        // placed.
        Assert.Equal(5f, mob.GetComponent<Outline>().OutlineWidth);
        Assert.Equal(new Vector3(4, 1, 0), mob.transform.position);
    }
}
