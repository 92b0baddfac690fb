/*
 * Plays one match through Arena and prints what the scripts did after each stage: four joins, a
 * second of movement, the boss waking and roaming until an attack runs, hits on players, scrap
 * collection, a helper downed and revived, boosts spent on the tank, the tank beating the boss and
 * the run ending. A second Arena then reloads the scene and lets attack 2 down a lone tank. Script
 * references are read from the current Arena, and the first run's tank and helper variables go
 * unused after the reload.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: one short match played through the engine's part alone (joins, input, trigger and
/// particle-hit messages, fixed steps); every line prints what the scripts did.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Arena arena = new Arena();
        foreach(string role in new[] { "Tank", "Repair1", "Repair2", "Repair3" })
        {
            arena.Join();
            Transform player = GameObject.Find(role).transform;
            // A Transform enumerates its children, so this names what the role holds; after the
            // first join the tank is expected to hold all four role holders.
            string under = string.Join(", ", player.Cast<Transform>().Select(t => t.name));
            // BSTMods prints blank for the tank, which has no RepairPlayerScript.
            Console.WriteLine($"  {role} holds {under}; BSTMods {player.GetComponent<RepairPlayerScript>()?.BSTMods}; wrapper left {GameObject.Find("Player(Clone)") != null}");
        }

        TankPlayerScript tank = arena.Tank;
        RepairPlayerScript helper = arena.Helper(1);
        Arena.Move(tank, new Vector2(1, 0));
        Arena.Move(helper, new Vector2(0, -1));
        // 50 steps × 0.02 s = 1 s: at 4 and 3 units a second the tank goes from (0, -4) to (4, -4)
        // and the helper to (0, -7).
        EngineLoop.Step(50);
        Console.WriteLine($"after 1 s of input: tank at {tank.RBody.position}, helper at {helper.RBody.position}");
        Arena.Move(tank, Vector2.zero);
        Arena.Move(helper, Vector2.zero);

        Console.WriteLine($"boss at {arena.Boss.RBody.position}, enabled {arena.Boss.BossEnabled}");
        Arena.Touch(arena.Zone, tank.gameObject);
        Console.WriteLine($"tank enters the zone: boss enabled {arena.Boss.BossEnabled}");
        int arrived = 0;
        ParticleSystem attack = null;
        // Prints only when the emitting attack changes, and stops once emission has stopped three
        // times and an attack is running again, so attack is set for the hits below.
        for(int step = 0; arrived < 3 || attack == null; step++)
        {
            EngineLoop.Step();
            ParticleSystem emitting = arena.Boss.Attacks.FirstOrDefault(a => a.emission.enabled);
            if(emitting != attack)
            {
                attack = emitting;
                if(attack == null){arrived++;}
                // step counts from 0 at the first step after the wake-up, so this is game seconds
                // since the tank entered the zone.
                Console.WriteLine($"{step * Time.deltaTime,5:F2} s: boss at {arena.Boss.RBody.position}, attack {attack?.name ?? "paused"}");
            }
        }
        // The damage depends on which attack is running: 4, 8, or the boss's 10 for attack 3.
        Arena.Hit(attack, tank.gameObject);
        Arena.Hit(attack, helper.gameObject);
        Console.WriteLine($"{attack.name} hits the tank and Repair1: tank health {tank.Health}, health bar {tank.HealthUI.fillAmount:F2}");

        for(int i = 1; i <= 3; i++)
        {
            // Five hits each against MaxScrap 3 leave every helper at 3; the tank is hit as well,
            // as a player that is not a helper.
            for(int hit = 0; hit < 5; hit++){Arena.Hit(arena.SDropper, arena.Helper(i).gameObject);}
        }
        Arena.Hit(arena.SDropper, tank.gameObject);
        Console.WriteLine($"5 scrap hits each: scrap {arena.Helper(1).Scrap}, {arena.Helper(2).Scrap}, {arena.Helper(3).Scrap}");
        int hits = 0;
        // Counts hits until Repair1 is downed, which depends on the running attack and on the hit
        // it already took.
        for(; helper.Speed > 0; hits++){Arena.Hit(attack, helper.gameObject);}
        Console.WriteLine($"{hits} more hits down Repair1: speed {helper.Speed}, colour {helper.Sprite.color}");
        // Repair2 holds 3 scrap, so the revive costs one and leaves 2.
        Arena.Touch(arena.Helper(2).gameObject, helper.gameObject);
        Console.WriteLine($"Repair2 touches it: speed {helper.Speed}, colour {helper.Sprite.color}, Repair2's scrap {arena.Helper(2).Scrap}");
        // A revived helper is back at full health, so one hit leaves it standing.
        Arena.Hit(attack, helper.gameObject);
        Console.WriteLine($"one more hit: Repair1's speed {helper.Speed}");
        // Each helper spends its scrap on the tank; the step afterwards refreshes the bars and
        // lets the mods start to decay.
        for(int i = 1; i <= 3; i++){Arena.Touch(arena.Helper(i).gameObject, tank.gameObject);}
        EngineLoop.Step();
        Console.WriteLine($"helpers touch the tank: health {tank.Health}, DMod {tank.DMod:F2}, SMod {tank.SMod:F2}, scrap left {arena.Helper(1).Scrap}");

        // Puts the boss in the tank's range; OnAttack does nothing without it.
        Arena.Touch(tank.gameObject, arena.Boss.gameObject);
        int attacks = 0;
        // Each attack deals Damage 10 × DMod and each step lets DMod decay, so the count depends
        // on the boosts just spent; health below 1 counts as dead.
        while(arena.Boss.Health >= 1)
        {
            tank.gameObject.SendMessage("OnAttack");
            attacks++;
            EngineLoop.Step();
        }
        Console.WriteLine($"the tank attacks {attacks} times: boss health {arena.Boss.Health:F1}, bar {arena.Boss.HealthUI.fillAmount:F2}, " +
            $"scrap dropper playing {arena.SDropper.isPlaying}, Death trigger {arena.Boss.GetComponent<Animator>().GetBool("Death")}, damage {arena.Boss.Damage}");
        Console.WriteLine($"door open {GameObject.Find("Door") == null}, time scale {Time.timeScale}");
        // 850 steps × 0.02 = 17 s of game time, when the tests expect "Hub Scene" with time scale
        // back at 1.
        EngineLoop.Step(850);
        Console.WriteLine($"17 s later: scene \"{SceneManager.GetActiveScene().name}\", time scale {Time.timeScale}");

        Console.WriteLine("a second run, alone against the boss:");
        // The reload destroys every object of the first run.
        arena = new Arena();
        arena.Join();
        // Attack 2 deals 8: after 12 hits the tank has 4 left, and the 13th takes it below 1.
        for(hits = 0; arena.Tank.Health >= 1; hits++){Arena.Hit(arena.Boss.Attacks[1], arena.Tank.gameObject);}
        Console.WriteLine($"{hits} hits down the tank: greyscale shown {arena.GreyScale.activeSelf}, time scale {Time.timeScale}");
        // 50 steps = 1 s of game time, after which the tests expect "Hub Scene".
        EngineLoop.Step(50);
        Console.WriteLine($"1 s later: scene \"{SceneManager.GetActiveScene().name}\", time scale {Time.timeScale}");
    }
}
