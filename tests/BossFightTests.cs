/*
 * Checks the fight rule by rule, each test on a fresh Arena driven only by messages and fixed
 * steps, so the expected numbers follow from Arena's inspector values and the 0.02 s step. Joined
 * and Awake build the common starting states, while Arrive, Pause and Emitting read the boss's
 * roaming from its speed and from which attack emits. AssertHubLoadsAfter pins the exact step on
 * which the run ends. Each test starts by reloading the shared scene, and the static engine state
 * is why the tests run one at a time.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state (the scene, Time) is static, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test for each thing the fight does, then the rules they rest on; each through a fresh
/// arena, the engine's messages and fixed steps.
/// </summary>
public class BossFightTests
{
    /// <summary>
    /// Four joins: the tank and all three helpers, so Tank and Helper(1) to Helper(3) all resolve.
    /// </summary>
    private static Arena Joined()
    {
        Arena arena = new Arena();
        for(int i = 0; i < 4; i++){arena.Join();}
        return arena;
    }
    /// <summary>
    /// The tank touching the zone wakes the boss at once, before any step.
    /// </summary>
    private static Arena Awake()
    {
        Arena arena = Joined();
        Arena.Touch(arena.Zone, arena.Tank.gameObject);
        return arena;
    }
    // Steps until the boss stops at a waypoint, and tells which one.
    private static int Arrive(Arena arena)
    {
        // Relies on the boss's Speed being 0 while it waits at a waypoint; called during a wait it
        // returns the current waypoint without stepping, and gives -1 if the boss is not within
        // WPDistance of any.
        while(arena.Boss.Speed != 0){EngineLoop.Step();}
        return arena.WayPoints.FindIndex(w => Vector2.Distance(w.position, arena.Boss.RBody.position) <= arena.Boss.WPDistance);
    }
    private static int Pause(Arena arena)
    {
        int steps = 0;
        // Counts the steps of one wait; 0 if the boss is already moving.
        for(; arena.Boss.Speed == 0; steps++){EngineLoop.Step();}
        return steps;
    }
    // The 1-based number of the attack that emits, 0 for none.
    private static int Emitting(Arena arena) => arena.Boss.Attacks.FindIndex(a => a.emission.enabled) + 1;
    // The run ends: "Hub Scene" loads after that many steps of game time, with time back at 1.
    private static void AssertHubLoadsAfter(int steps)
    {
        // One step short the arena must still be loaded and the next step loads the hub, so 850
        // checks after 849 steps and again after 850.
        EngineLoop.Step(steps - 1);
        Assert.Equal("Boss Arena", SceneManager.GetActiveScene().name);
        EngineLoop.Step();
        Assert.Equal("Hub Scene", SceneManager.GetActiveScene().name);
        Assert.Equal(1, Time.timeScale);
    }
    private static void AssertNear(Vector2 expected, Vector2 actual)
    {
        // Positions and velocities are float sums, so they are compared within 0.0001.
        Assert.True(Vector2.Distance(expected, actual) < 0.0001f, $"expected {expected}, got {actual}");
    }

    [Fact]
    public void PlayersTakeTheirRolesByJoinOrder()
    {
        Arena arena = new Arena();
        arena.Join();
        Transform tank = GameObject.Find("Tank").transform;
        // Enumerating the tank lists its children: after one join all four holders sit under it.
        Assert.Equal(new[] { "TANK_GO", "HELPER_1_GO", "HELPER_2_GO", "HELPER_3_GO" }, tank.Cast<Transform>().Select(t => t.name));
        Assert.Null(tank.parent);
        Assert.Null(GameObject.Find("Repair1"));
        for(int n = 1; n <= 3; n++)
        {
            arena.Join();
            Assert.Null(arena.Helper(n).transform.parent);
            Assert.Equal("HELPER_" + n + "_GO", arena.Helper(n).transform.GetChild(0).name);
            // Repair n reports n + 1.
            Assert.Equal(n + 1, arena.Helper(n).BSTMods);
        }
        // After three more joins the tank keeps only TANK_GO, and no wrapper is left.
        Assert.Single(tank.Cast<Transform>());
        Assert.Null(GameObject.Find("Player(Clone)"));
    }

    [Fact]
    public void PlayersMoveWithTheirInput()
    {
        Arena arena = Joined();
        TankPlayerScript tank = arena.Tank;
        RepairPlayerScript helper = arena.Helper(2);
        Vector2 tankStart = tank.RBody.position;
        Vector2 helperStart = helper.RBody.position;
        tank.SMod = 2;
        Arena.Move(tank, new Vector2(1, 0));
        Arena.Move(helper, new Vector2(0, -1));
        EngineLoop.Step();
        // 200 × 0.02 × SMod 2 = 8 along x for the tank; 150 × 0.02 = 3 down for the helper.
        AssertNear(new Vector2(200 * 0.02f * 2, 0), tank.RBody.velocity);
        AssertNear(new Vector2(0, -150 * 0.02f), helper.RBody.velocity);
        // The loop moves bodies right after FixedUpdate in the same step, so one step shows both
        // the new velocity and the move.
        AssertNear(tankStart + tank.RBody.velocity * 0.02f, tank.RBody.position);
        AssertNear(helperStart + helper.RBody.velocity * 0.02f, helper.RBody.position);
    }

    [Fact]
    public void BossWakesWhenTheZoneIsEntered()
    {
        Arena arena = Joined();
        Vector2 start = arena.Boss.RBody.position;
        // One second without the zone: the sleeping boss does not move.
        EngineLoop.Step(50);
        Assert.Equal(start, arena.Boss.RBody.position);
        Arena.Touch(arena.Zone, arena.Tank.gameObject);
        Assert.True(arena.Boss.BossEnabled);
        EngineLoop.Step();
        Assert.NotEqual(start, arena.Boss.RBody.position);
    }

    [Fact]
    public void BossRoamsTheWaypointsAndPausesAtEach()
    {
        Arena arena = Awake();
        // Four arrivals walk 0, 1, 2 and back to 0; each wait lasts 49 or 50 steps, about 1 s.
        for(int i = 0; i < 4; i++)
        {
            Assert.Equal(i % 3, Arrive(arena));
            Assert.InRange(Pause(arena), 49, 50);
        }
        // The pause is set when the boss leaves, so the shorter one shows at the next waypoint.
        arena.Boss.TakeDamage(76);
        Arrive(arena);
        Assert.InRange(Pause(arena), 49, 50);
        // Switches roaming to random waypoints: over 30 arrivals the boss never repeats the one it
        // just left, and reaches waypoint 0 at least once.
        arena.Boss.RanWP = true;
        int current = Arrive(arena);
        Assert.InRange(Pause(arena), 24, 25);
        bool first = false;
        for(int i = 0; i < 30; i++)
        {
            int next = Arrive(arena);
            Assert.NotEqual(current, next);
            first |= next == 0;
            current = next;
            Pause(arena);
        }
        Assert.True(first, "random roaming never picks the first waypoint");
    }

    [Fact]
    public void BossAttacksStartPauseResumeAndChangeByPhase()
    {
        Arena arena = Awake();
        // Ten steps in, the boss is still on its way to waypoint 0 and no attack runs.
        EngineLoop.Step(10);
        Assert.Equal(0, Emitting(arena));
        Arrive(arena);
        int first = Emitting(arena);
        Assert.InRange(first, 1, 2);
        Pause(arena);
        // The attack runs through the wait, then stops at the next waypoint.
        Assert.Equal(first, Emitting(arena));
        Arrive(arena);
        Assert.Equal(0, Emitting(arena));
        // 80 damage leaves 20, phase 3; the attack picked before still runs at the next wait, and
        // only the pick after that gives attack 3.
        arena.Boss.TakeDamage(80);
        Pause(arena);
        Assert.Equal(first, Emitting(arena));
        Arrive(arena);
        Assert.Equal(0, Emitting(arena));
        Pause(arena);
        Assert.Equal(3, Emitting(arena));
    }

    [Theory]
    [InlineData(50, 1)]
    [InlineData(49, 2)]
    [InlineData(25, 2)]
    [InlineData(24, 3)]
    public void PhaseLimitsFollowHealth(float health, int attack)
    {
        Arena arena = Awake();
        // Each phase is narrowed to one attack, so the emitting attack names the phase.
        arena.Boss.PAR1 = new Vector2(1, 1);
        arena.Boss.PAR2 = new Vector2(2, 2);
        // Limits are 0.5 × 100 = 50 and 0.25 × 100 = 25: health equal to a limit stays in the
        // earlier phase.
        arena.Boss.Health = health;
        Arrive(arena);
        Assert.Equal(attack, Emitting(arena));
    }

    [Fact]
    public void BossAttacksHurtTheTankAndHelpers()
    {
        Arena arena = Joined();
        TankPlayerScript tank = arena.Tank;
        RepairPlayerScript helper = arena.Helper(1);
        Arena.Hit(arena.Boss.Attacks[0], tank.gameObject);
        // Attack 1 deals 4 (100 to 96); attack 3 deals the boss's Damage 10 (96 to 86).
        Assert.Equal(96, tank.Health);
        Arena.Hit(arena.Boss.Attacks[2], tank.gameObject);
        Assert.Equal(86, tank.Health);
        Arena.Hit(arena.Boss.Attacks[2], helper.gameObject);
        Arena.Hit(arena.Boss.Attacks[2], helper.gameObject);
        // Two hits of 10 leave the helper 10 of its 30 health, still at Speed 150; the third downs
        // it.
        Assert.Equal(150, helper.Speed);
        Arena.Hit(arena.Boss.Attacks[2], helper.gameObject);
        Assert.Equal(0, helper.Speed);
        // A dead boss has Damage 0, so attack 3 no longer hurts.
        arena.Boss.TakeDamage(100);
        Arena.Hit(arena.Boss.Attacks[2], tank.gameObject);
        Assert.Equal(86, tank.Health);
        // Hits on a role holder and on the boss itself carry no assertion: they only have to pass
        // without an exception.
        Arena.Hit(arena.Boss.Attacks[0], GameObject.Find("TANK_GO"));
        Arena.Hit(arena.Boss.Attacks[0], arena.Boss.gameObject);
    }

    [Fact]
    public void TankHitsTheBossOnlyInRange()
    {
        Arena arena = Joined();
        TankPlayerScript tank = arena.Tank;
        // Damage 10 × DMod 2 = 20 per attack, and only while the boss is in range.
        tank.DMod = 2;
        tank.gameObject.SendMessage("OnAttack");
        Assert.Equal(100, arena.Boss.Health);
        Arena.Touch(tank.gameObject, arena.Boss.gameObject);
        tank.gameObject.SendMessage("OnAttack");
        Assert.Equal(80, arena.Boss.Health);
        Arena.Leave(tank.gameObject, arena.Boss.gameObject);
        tank.gameObject.SendMessage("OnAttack");
        Assert.Equal(80, arena.Boss.Health);
    }

    [Fact]
    public void BossTakesDamageThenDiesOnce()
    {
        Arena arena = Awake();
        DoorsScript door = arena.Door.GetComponent<DoorsScript>();
        // A second boss to wait for keeps this door in place through the death.
        door.BossesLeft = 2;
        Arrive(arena);
        arena.Boss.TakeDamage(40);
        Assert.Equal(60, arena.Boss.Health);
        // The bar is Health / MaxHealth: 60 / 100 = 0.6.
        Assert.Equal(0.6f, arena.Boss.HealthUI.fillAmount, 4);
        Assert.True(arena.SDropper.isPlaying);
        // 59.5 leaves 0.5, which counts as dead (below 1); the bar shows 0.005.
        arena.Boss.TakeDamage(59.5f);
        Assert.Equal(0, arena.Boss.Damage);
        Assert.Equal(0.005f, arena.Boss.HealthUI.fillAmount, 4);
        Assert.False(arena.Boss.BossEnabled);
        Assert.False(arena.Boss.GetComponent<CircleCollider2D>().enabled);
        Assert.True(arena.Boss.GetComponent<Animator>().GetBool("Death"));
        Assert.Equal(RigidbodyConstraints2D.FreezeAll, arena.Boss.RBody.constraints);
        Assert.Equal(Vector2.zero, arena.Boss.RBody.velocity);
        Assert.Equal(0, Emitting(arena));
        Assert.Equal(1, door.BossesLeft);
        Vector2 position = arena.Boss.RBody.position;
        // A dead boss ignores further damage, does not lower the door count again and stays frozen
        // where it fell.
        arena.Boss.TakeDamage(10);
        EngineLoop.Step(200);
        Assert.Equal(0.5f, arena.Boss.Health);
        Assert.Equal(1, door.BossesLeft);
        Assert.Equal(0, Emitting(arena));
        Assert.Equal(position, arena.Boss.RBody.position);
    }

    [Fact]
    public void DoorsOpenOrEndTheRunWhenTheirLastBossDies()
    {
        Arena arena = Joined();
        DoorsScript door = arena.Door.GetComponent<DoorsScript>();
        door.BossesLeft = 2;
        arena.Boss.TakeDamage(100);
        // The door still waits for its second boss; calling BossKilled again takes it to none,
        // removes it and slows time to 0.2.
        Assert.NotNull(GameObject.Find("Door"));
        door.BossKilled();
        Assert.Null(GameObject.Find("Door"));
        Assert.Equal(0.2f, Time.timeScale);
        // 850 steps = 17 s of game time until the hub loads.
        AssertHubLoadsAfter(850);
    }

    [Fact]
    public void HelpersCollectScrapUpToTheirMaximum()
    {
        Arena arena = Joined();
        RepairPlayerScript helper = arena.Helper(3);
        Arena.Hit(arena.SDropper, helper.gameObject);
        // One hit gives one scrap; three more stop at MaxScrap 3, and the hits on the tank and the
        // boss only have to pass without an exception.
        Assert.Equal(1, helper.Scrap);
        for(int i = 0; i < 3; i++){Arena.Hit(arena.SDropper, helper.gameObject);}
        Assert.Equal(3, helper.Scrap);
        Arena.Hit(arena.SDropper, arena.Tank.gameObject);
        Arena.Hit(arena.SDropper, arena.Boss.gameObject);
    }

    [Fact]
    public void HelpersSpendTheirScrapOnTankBoostsThatDecay()
    {
        Arena arena = Joined();
        TankPlayerScript tank = arena.Tank;
        // 25 damage leaves 75; 2 scrap at HealthBoost 10 each give 95 and use up all the scrap,
        // and 3 more scrap stop at MaxHealth 100.
        tank.TakeDamage(25);
        arena.Helper(1).Scrap = 2;
        Arena.Touch(arena.Helper(1).gameObject, tank.gameObject);
        Assert.Equal(95, tank.Health);
        Assert.Equal(0, arena.Helper(1).Scrap);
        arena.Helper(1).Scrap = 3;
        Arena.Touch(arena.Helper(1).gameObject, tank.gameObject);
        Assert.Equal(100, tank.Health);
        arena.Helper(2).Scrap = 2;
        arena.Helper(3).Scrap = 2;
        Arena.Touch(arena.Helper(2).gameObject, tank.gameObject);
        Arena.Touch(arena.Helper(3).gameObject, tank.gameObject);
        // From 2 scrap each: DMod 1 + 2 × 0.5 = 2 and SMod 1 + 2 × 0.25 = 1.5.
        Assert.Equal(2, tank.DMod);
        Assert.Equal(1.5f, tank.SMod);
        tank.Health = 50;
        // One step refreshes the bar to 50 / 100 and starts both mods decaying towards 1.
        EngineLoop.Step();
        Assert.Equal(0.5f, tank.HealthUI.fillAmount);
        Assert.InRange(tank.DMod, 1.01f, 1.9999f);
        Assert.InRange(tank.SMod, 1.01f, 1.4999f);
        // Within 300 more steps both mods reach exactly 1 and stay there.
        EngineLoop.Step(300);
        Assert.Equal(1, tank.DMod);
        Assert.Equal(1, tank.SMod);
    }

    [Fact]
    public void DownedHelperIsRevivedForOneScrap()
    {
        Arena arena = Joined();
        RepairPlayerScript down = arena.Helper(1);
        RepairPlayerScript other = arena.Helper(2);
        Color colour = down.Sprite.color;
        // 30 damage is the helper's whole health: Speed 0 and red.
        down.TakeDamage(30);
        Assert.Equal(0, down.Speed);
        Assert.Equal(new Color(1, 0, 0, 1), down.Sprite.color);
        // A helper with no scrap cannot revive.
        Arena.Touch(other.gameObject, down.gameObject);
        Assert.Equal(0, down.Speed);
        other.Scrap = 2;
        // With 2 scrap the revive costs one and restores Speed 150 and the original colour.
        Arena.Touch(other.gameObject, down.gameObject);
        Assert.Equal(150, down.Speed);
        Assert.Equal(colour, down.Sprite.color);
        Assert.Equal(1, other.Scrap);
        // Revived at full health: a later hit does not down it again.
        down.TakeDamage(10);
        Assert.Equal(150, down.Speed);
    }

    [Fact]
    public void TankDownEndsTheRun()
    {
        Arena arena = Joined();
        // 99.5 of 100 leaves 0.5, below 1, so the tank is down: greyscale shown, time slowed to
        // 0.1, and the hub loads 50 steps (1 s) later.
        arena.Tank.TakeDamage(99.5f);
        Assert.True(arena.GreyScale.activeSelf);
        Assert.Equal(0.1f, Time.timeScale);
        AssertHubLoadsAfter(50);
    }
}
