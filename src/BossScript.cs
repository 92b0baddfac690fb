/*
 * Drives a boss that travels between child waypoints, pauses at each one, and fires one of several
 * particle attacks chosen by health phase. FixedUpdate moves it while enabled. On arrival,
 * MoveBoss zeroes its speed and picks the next waypoint. When the pause timer in FixedUpdate runs
 * out, speed comes back and the current attack either resumes or is replaced. Health thresholds,
 * given as fractions of MaxHealth, set both the attack range and the pause length. TakeDamage
 * lowers health and updates the bar, and death freezes the body and notifies the doors.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BossScript : MonoBehaviour
{
    //---<PUBLIC DAMAGE STUFF>---//
    public List<ParticleSystem> Attacks = new List<ParticleSystem>();
    //---<BOSS STUFF>---//
    public bool BossEnabled;
    /// <summary>
    /// When true the next waypoint is drawn at random from the others; when false the waypoints are
    /// visited in child order and wrap around.
    /// </summary>
    public bool RanWP;
    public float MaxHealth;
    public float Health;
    public float Speed;
    public float Damage;
    /// <summary>
    /// Arrival radius: the boss counts as at a waypoint once it is within this distance of it.
    /// </summary>
    public float WPDistance;
    /// <summary>
    /// Number of waypoint arrivals between attack changes; with 3, every third pause ends with a
    /// newly picked attack and the others resume the current one.
    /// </summary>
    public int WACFrequency;
    public float AttackCD1;
    public float AttackCD2;
    /// <summary>
    /// PAR1Health and PAR2Health are fractions of MaxHealth: at or above PAR1Health is phase 1,
    /// between the two is phase 2, and below PAR2Health is phase 3.
    /// </summary>
    public float PAR1Health;
    public float PAR2Health;
    /// <summary>
    /// Each PAR vector is an inclusive, 1-based range of positions in Attacks for its phase, read
    /// from x to y after flooring.
    /// </summary>
    public Vector2 PAR1;
    public Vector2 PAR2;
    public Vector2 PAR3;
    //---<COMPONENT STUFF>---//
    public Rigidbody2D RBody;
    public ParticleSystem SDropper;
    public GameObject WayPointObject;
    public Transform Doors;
    public Image HealthUI;
    //---<BOSS STUFF>---//
    private List<Transform> WayPoints = new List<Transform>();
    private Animator Anime;
    private bool Move = true;
    private int WPN;
    private int WACCount;
    private int AttackNumber;
    private bool Attacking;
    private float MoveTimer;
    private float StoreSpeed;
    private bool DEAD;
    //---<COMPONENT STUFF>---//
    CircleCollider2D bossCollider;
    void Start()
    {
        // Only direct children of WayPointObject are collected, in hierarchy order, which is the
        // order NextWP follows.
        foreach(Transform T in WayPointObject.transform)//Gets Waypoints
        { 
            WayPoints.Add(T);
        }
        Health = MaxHealth;
        DisableAttacks();
        Anime = this.gameObject.GetComponent<Animator>();
        // The first pause always lasts AttackCD1, since health starts at MaxHealth.
        MoveTimer = AttackCD1;
        StoreSpeed = Speed;
        bossCollider = this.gameObject.GetComponent<CircleCollider2D>();
    }
    private void FixedUpdate()
    {
        if(DEAD == false)// If boss dies, stop doing stuff.
        {
            // MoveBoss still runs while paused; the zeroed Speed is what holds the boss still
            // until the timer restores it.
            if(BossEnabled == true){MoveBoss();}
            if(Move == false)
            {
                MoveTimer -= Time.deltaTime;// Ticks Move timer down
                if(MoveTimer <= 0)//After X seconds, moves boss and starts attack.
                {
                    Move = true;
                    Speed = StoreSpeed;
                    // WACCount counts arrivals since the last change, so a fresh attack is picked
                    // only when exactly WACFrequency arrivals have passed.
                    if(WACCount == WACFrequency)
                    {
                        ChangeAttack();
                        WACCount = 0;
                    }
                    else{ResumeAttack();}
                    ResetMoveTimer();
                }
            }
        }
    }
    private void ResumeAttack()//ContinuesCurrentAttack
    {
        ParticleSystem.EmissionModule Emission = Attacks[AttackNumber].emission;
        Emission.enabled = true;
    }
    private void ResetMoveTimer()//Gets AtackCooldownfromHealth
    {
        // The pause length depends only on the phase 3 threshold: phases 1 and 2 wait AttackCD1,
        // and phase 3 waits AttackCD2.
        if(Health >= MaxHealth * PAR2Health)
        {
            MoveTimer = AttackCD1;
            return;
        }
        MoveTimer = AttackCD2;
    }
    private void MoveBoss()//Sends Boss to wheihgtever random waypoint it get selects
    {
        Vector2 move = new Vector2(WayPoints[WPN].position.x - this.transform.position.x, 
        WayPoints[WPN].position.y - this.transform.position.y);
        // Velocity is the raw offset times Speed times the step, so the boss slows as it nears the
        // target; an offset of (4, 0) with Speed 100 and a step of 0.02 gives (8, 0).
        RBody.velocity = move * Speed * Time.deltaTime;
        if(Vector2.Distance(RBody.position, new Vector2(WayPoints[WPN].position.x, WayPoints[WPN].position.y)) <= WPDistance)
        {
            Move = false;
            Speed = 0;
            // Attacks stop for the pause and come back when the timer in FixedUpdate runs out.
            DisableAttacks();
            if(RanWP == true){RandomWP();}
            else{NextWP();}
            WACCount++;
            // Only the first arrival starts an attack straight away, so that attack fires through
            // the first pause while later pauses stay silent.
            if(Attacking == false){Attacking = true;ChangeAttack();}
        }
    }
    private void NextWP()
    {
        WPN++;
        if(WPN == WayPoints.Count){WPN = 0;}
    }
    private void RandomWP()//Random waypoint, but if it chooses the currentwaypoint it runs it again.
    {
        // With a single waypoint this recurses without end.
        int NextWP = Random.Range(0, WayPoints.Count);
        if(NextWP != WPN){WPN = NextWP;}
        else{RandomWP();}
    }
    private void ChangeAttack()//Rando attack from the phase it's in
    {
        if(Health >= (MaxHealth * PAR1Health))
        {
            Phase1Attacks();
        }
        else if(Health < (MaxHealth * PAR1Health) && Health >= (MaxHealth * PAR2Health))
        {
            Phase2Attacks();
        }
        else
        {
            Phase3Attacks();
        }
    }
    private void Phase1Attacks()// (something) -> (SomethingElse) can be based purly of obejct position in list.
    {
        // Random.Range with ints excludes its upper bound, hence the +1; PAR1 of (1, 3) yields 1,
        // 2 or 3.
        SetAttack(Random.Range(Mathf.FloorToInt(PAR1.x),Mathf.FloorToInt(PAR1.y) +1));
    }
    private void Phase2Attacks()
    {
        SetAttack(Random.Range(Mathf.FloorToInt(PAR2.x),Mathf.FloorToInt(PAR2.y) +1));
    }
    private void Phase3Attacks()
    {
        SetAttack(Random.Range(Mathf.FloorToInt(PAR3.x),Mathf.FloorToInt(PAR3.y) +1));
    }
    private void SetAttack(int Attack)
    {
        DisableAttacks();
        // Attack numbers are 1-based, so 1 maps to Attacks[0]; the stored index is what
        // ResumeAttack enables again.
        AttackNumber = Attack -1;
        ParticleSystem.EmissionModule Emi = Attacks[Attack-1].emission;
        Emi.enabled = true;
    }
    private void DisableAttacks()
    {
        foreach(ParticleSystem PS in Attacks)
        {
            ParticleSystem.EmissionModule Emi = PS.emission;
            Emi.enabled = false;            
        }
    }
    public void TakeDamage(float TDamage)
    {
        if(DEAD == false)
        {
            // The scrap emitter plays on every hit taken while alive.
            SDropper.Play();
            Health -= TDamage;
            if(Health < 1)
            {
                // DEAD is set before Death runs, and from then on FixedUpdate and TakeDamage do
                // nothing.
                DEAD = true;
                Death();
            }
            HealthUI.fillAmount = Health / MaxHealth;
        }
    }
    private void Death()
    {
        Speed = 0;
        Damage = 0;
        DisableAttacks();
        Move = false;
        DOORS();
        RBody.velocity = Vector2.zero;
        // Freezing the body and disabling the collider stop it being pushed or hit again, and the
        // Death trigger hands the rest to the animator.
        RBody.constraints = RigidbodyConstraints2D.FreezeAll;
        BossEnabled = false;
        bossCollider.enabled = false;
        Anime.SetTrigger("Death");
    }
    private void DOORS()
    {
        // Each direct child of Doors must carry a DoorsScript, and each one is told once per boss
        // death.
        foreach(Transform doors in Doors)
        {
            doors.gameObject.GetComponent<DoorsScript>().BossKilled();
        }
    }
}
