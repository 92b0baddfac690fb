/*
 * Builds the boss arena by hand right after loading the "Boss Arena" scene: the boss with its
 * health bar, three waypoints, three damaging attacks and a scrap dropper, two doors, the zone
 * that wakes the boss, and the loose role holders and UI that the player scripts pick up. Join
 * adds a fresh player wrapper holding a tank and three repair players, then runs one engine step
 * so the new scripts start. Tank and Helper look players up by name on every call, and the static
 * helpers deliver trigger, particle-hit and move messages straight to the scripts. A new Arena
 * reloads the scene, which destroys every object of the previous one, so an arena has to exist
 * before any Join.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

/// <summary>
/// What the boss scene and the player prefab hold in the engine: the real scripts on their
/// objects with working inspector values, the join of a device, and the trigger and particle-hit
/// messages that the engine's physics would send.
/// </summary>
public class Arena
{
    public BossScript Boss;
    public GameObject Zone;
    public GameObject Door;
    public GameObject EndDoor;
    public GameObject GreyScale;
    public Image TankHealthUI;
    /// <summary>
    /// Filled in creation order, so index 0 is (0, 8) above the boss's start, 1 is (6, 4) and 2 is
    /// (-6, 4); the tests' Arrive returns these indexes.
    /// </summary>
    public List<Transform> WayPoints = new List<Transform>();
    public ParticleSystem SDropper;
    public Arena()
    {
        // Loading first destroys every object a previous Arena left, and the time scale is reset
        // because a finished run can leave it below 1 (the tests see 0.2 and 0.1).
        SceneManager.LoadScene("Boss Arena");
        Time.timeScale = 1;
        // No step runs in this constructor, so the Start of this and every script added here first
        // runs in the step at the end of the first Join.
        new GameObject("PlayerInputManager").AddComponent<PlayerInputManagerScript>();
        // Left at the scene root under these names; the tests expect the first join to gather all
        // four under the tank and each later join to move one of them under its helper.
        foreach(string role in new[] { "TANK_GO", "HELPER_1_GO", "HELPER_2_GO", "HELPER_3_GO" }){new GameObject(role);}
        // Starts hidden; the tests expect it shown once the tank is downed.
        GreyScale = new GameObject("GreyScale");
        GreyScale.SetActive(false);
        TankHealthUI = new GameObject("TankHealth").AddComponent<Image>();

        // Placed at (0, 4), straight below waypoint 0, which the tests expect it to reach first.
        GameObject boss = new GameObject("Boss") { tag = "Enemy" };
        boss.transform.position = new Vector3(0, 4, 0);
        Boss = boss.AddComponent<BossScript>();
        Boss.RBody = boss.AddComponent<Rigidbody2D>();
        boss.AddComponent<CircleCollider2D>();
        boss.AddComponent<Animator>();
        Boss.HealthUI = new GameObject("BossHealth").AddComponent<Image>();
        Boss.MaxHealth = 100;
        Boss.Speed = 100;
        // Attack 3 deals this Damage through InheritDamage; the tests expect the boss to drop it
        // to 0 on death.
        Boss.Damage = 10;
        // Arrival radius around a waypoint; the tests' Arrive also uses it to tell which waypoint
        // was reached.
        Boss.WPDistance = 0.5f;
        Boss.WACFrequency = 3;
        // The tests see a wait of about 50 steps (1 s) at each waypoint, and about 25 steps (0.5
        // s) once the boss is below the second health limit.
        Boss.AttackCD1 = 1;
        Boss.AttackCD2 = 0.5f;
        // With MaxHealth 100 these put the phase limits at 50 and 25 health: the tests see 50
        // still in phase 1, 49 and 25 in phase 2, and 24 in phase 3.
        Boss.PAR1Health = 0.5f;
        Boss.PAR2Health = 0.25f;
        // Each phase's range of attack numbers, 1-based as Attacks holds them: phase 1 picks
        // attack 1 or 2, phase 2 attack 2 or 3, phase 3 only attack 3.
        Boss.PAR1 = new Vector2(1, 2);
        Boss.PAR2 = new Vector2(2, 3);
        Boss.PAR3 = new Vector2(3, 3);
        Boss.WayPointObject = new GameObject("WayPoints");
        foreach(Vector3 point in new[] { new Vector3(0, 8, 0), new Vector3(6, 4, 0), new Vector3(-6, 4, 0) })
        {
            Transform wayPoint = new GameObject("WayPoint").transform;
            wayPoint.position = point;
            wayPoint.parent = Boss.WayPointObject.transform;
            WayPoints.Add(wayPoint);
        }
        // Attacks gets them in order, so Attacks[i - 1] is attack i.
        for(int i = 1; i <= 3; i++)
        {
            GameObject attack = new GameObject("Attack" + i);
            attack.transform.parent = boss.transform;
            Boss.Attacks.Add(attack.AddComponent<ParticleSystem>());
            BossPSScript damage = attack.AddComponent<BossPSScript>();
            damage.Boss = boss;
            // Attack 1 deals 4 and attack 2 deals 8; attack 3 takes the boss's Damage instead, so
            // the tests see 10 from it while the boss lives and nothing after its death.
            damage.Damage = 4 * i;
            damage.InheritDamage = i == 3;
        }
        GameObject dropper = new GameObject("ScrapDropper");
        dropper.transform.parent = boss.transform;
        // One system held in two places: the host sends scrap hits through Arena's copy, and the
        // tests see the boss's copy playing after it takes damage.
        SDropper = Boss.SDropper = dropper.AddComponent<ParticleSystem>();
        dropper.AddComponent<ScrapDropperScript>();

        // Must be set before NewDoor runs, since each door is parented under it.
        Boss.Doors = new GameObject("Doors").transform;
        // Each door waits for one boss death; only the exit door carries endGame.
        Door = NewDoor("Door", false);
        EndDoor = NewDoor("ExitDoor", true);
        Zone = new GameObject("BossZone");
        Zone.AddComponent<CircleCollider2D>();
        // The zone gets the boss to wake; the tests expect the tank touching the zone to set
        // BossEnabled at once.
        Zone.AddComponent<EnableBoss>().Boss = boss;
    }
    private GameObject NewDoor(string name, bool endGame)
    {
        GameObject door = new GameObject(name);
        door.transform.parent = Boss.Doors;
        DoorsScript script = door.AddComponent<DoorsScript>();
        script.BossesLeft = 1;
        script.endGame = endGame;
        return door;
    }
    // The engine's PlayerInputManager instantiates the player prefab for a joining device, and
    // the prefab starts on the next step.
    public void Join()
    {
        // Each join makes a new wrapper at (0, -4); the tests expect no "Player(Clone)" left after
        // the step below.
        GameObject prefab = new GameObject("Player(Clone)");
        prefab.transform.position = new Vector3(0, -4, 0);
        prefab.AddComponent<PlayerPrefabScript>();
        // Every join builds the same four roles; the tests expect only the one matching the join
        // order to stay (Tank, then Repair1 to Repair3).
        TankPlayerScript tank = NewPlayer(prefab, "Tank").AddComponent<TankPlayerScript>();
        // NewPlayer has already added the Rigidbody2D that this picks up.
        tank.RBody = tank.GetComponent<Rigidbody2D>();
        tank.HealthUI = TankHealthUI;
        tank.GreyScale = GreyScale;
        tank.MaxHealth = 100;
        tank.Damage = 10;
        // The tests see velocity Speed × 0.02 × SMod, so 200 moves the tank 4 units a second at
        // SMod 1.
        tank.Speed = 200;
        // Per scrap spent: the tests see 2 scrap heal 75 to 95 and further scrap stop at MaxHealth
        // 100, and 2 scrap raise DMod to 1 + 2 × 0.5 = 2 and SMod to 1 + 2 × 0.25 = 1.5.
        tank.HealthBoost = 10;
        tank.DamageMod = 0.5f;
        tank.SpeedMod = 0.25f;
        // The tests see both mods sink back to exactly 1 within about 300 steps.
        tank.DamageBoostDebuff = 10;
        tank.SpeedBoostDebuff = 100;
        for(int i = 1; i <= 3; i++)
        {
            RepairPlayerScript repair = NewPlayer(prefab, "Repair" + i).AddComponent<RepairPlayerScript>();
            repair.RBody = repair.GetComponent<Rigidbody2D>();
            // The colour a revived helper returns to; a downed one shows red.
            repair.gameObject.AddComponent<SpriteRenderer>().color = new Color(0, 0.5f, 1, 1);
            // With 30 health, three hits of attack 3 (10 each) down a helper and set its Speed to
            // 0; Speed 150 moves it 3 units a second, and scrap stops at MaxScrap 3.
            repair.MaxHealth = 30;
            repair.Speed = 150;
            repair.MaxScrap = 3;
        }
        // Starts every script added since the last step, which settles the roles before Join
        // returns.
        EngineLoop.Step();
    }
    /// <summary>
    /// The position is copied before parenting and SetParent keeps world position, so each player
    /// sits on the wrapper with no offset.
    /// </summary>
    private GameObject NewPlayer(GameObject prefab, string name)
    {
        GameObject player = new GameObject(name) { tag = "Player" };
        player.transform.position = prefab.transform.position;
        player.transform.parent = prefab.transform;
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<CircleCollider2D>();
        return player;
    }
    /// <summary>
    /// Found by name on every use, so after a new Arena these return the new players; the role must
    /// have joined first.
    /// </summary>
    public TankPlayerScript Tank => GameObject.Find("Tank").GetComponent<TankPlayerScript>();
    public RepairPlayerScript Helper(int number) => GameObject.Find("Repair" + number).GetComponent<RepairPlayerScript>();
    // Physics reports an overlap to both sides, each with the other's collider.
    public static void Touch(GameObject a, GameObject b)
    {
        a.SendMessage("OnTriggerEnter2D", b.GetComponent<Collider2D>());
        b.SendMessage("OnTriggerEnter2D", a.GetComponent<Collider2D>());
    }
    public static void Leave(GameObject a, GameObject b)
    {
        a.SendMessage("OnTriggerExit2D", b.GetComponent<Collider2D>());
        b.SendMessage("OnTriggerExit2D", a.GetComponent<Collider2D>());
    }
    /// <summary>
    /// Sent to the particle system's own object, so the damage or scrap script on it receives the
    /// object that was hit.
    /// </summary>
    public static void Hit(ParticleSystem system, GameObject other) { system.gameObject.SendMessage("OnParticleCollision", other); }
    /// <summary>
    /// The tests and Program see the direction hold over later steps until another Move, such as
    /// Vector2.zero, replaces it.
    /// </summary>
    public static void Move(Component player, Vector2 direction) { player.gameObject.SendMessage("OnMove", new InputValue(direction)); }
}
