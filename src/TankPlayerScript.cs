/*
 * Controls the tank player: movement from input, melee hits on the boss while it overlaps an Enemy
 * trigger, and health with a slow-motion return to the hub on death. Helpers that touch it hand
 * over all their scrap. That scrap becomes a health, damage or speed boost, chosen by the helper's
 * BSTMods. The damage and speed multipliers then decay back toward 1 on each physics step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class TankPlayerScript : MonoBehaviour
{
    public float MaxHealth;
    public float Health;
    public float Damage;
    public float Speed;
    public float HealthBoost;
    public float DamageMod;
    /// <summary>
    /// DMod and SMod multiply attack damage and movement, and 1 means no boost.
    /// </summary>
    public float DMod = 1f;
    public float SpeedMod;
    public float SMod = 1f;
    public float DamageBoostDebuff;
    public float SpeedBoostDebuff;
    public float BootForce;
    public Rigidbody2D RBody;
    public Image HealthUI;
    private Vector2 Direction;
    public GameObject GreyScale;
    private List<Transform> Players = new List<Transform>();
    public float HP;
    private GameObject Enemy;
    private bool InRange;
    void Start()
    {
        Health = MaxHealth;
    }
    void FixedUpdate()
    {
        HealthUI.fillAmount = Health / MaxHealth;
        MovePlayer();
        if(DMod > 1)
        {
            // Decay is proportional to the excess over 1; DMod 2 with DamageBoostDebuff 10 and a
            // step of 0.02 loses 0.02 and becomes 1.98, and it snaps to 1 once below 1.01.
            DMod -= ((DMod - 1) / 10) * Time.deltaTime * DamageBoostDebuff;
            if(DMod < 1.01){DMod = 1;}
        }
        if(SMod > 1)
        {
            // The divisor of 100 makes speed boosts fade ten times slower than damage boosts for
            // the same debuff value.
            SMod -= ((SMod - 1) / 100) * Time.deltaTime * SpeedBoostDebuff;
            if(SMod < 1.01){SMod = 1;}
        }        
    }
    void OnMove(InputValue Value)
    {
        Direction = Value.Get<Vector2>();
    }
    void OnAttack()
    {
        // Enemy is the last Enemy-tagged collider entered, so damage goes to that object's boss
        // script.
        if(InRange == true){Enemy.GetComponent<BossScript>().TakeDamage(Damage * DMod);}
    }
    void MovePlayer()
    {
        RBody.velocity = Direction * Speed * Time.deltaTime * SMod;
    }
    public void TakeDamage(float TDamage)
    {
        Health -= TDamage;
        HP = Health / MaxHealth;
        HealthUI.fillAmount = HP;
        if(Health < 1){Death();}
    }
    private void Death()
    {
        Speed = 0;
        GreyScale.SetActive(true);
        Time.timeScale = 0.1f;
        // WaitForSeconds uses scaled time, so at a time scale of 0.1 the one second lasts about
        // ten real seconds.
        StartCoroutine(DeathTimer());
    }
    private IEnumerator DeathTimer()
    {
        yield return new WaitForSeconds(1);
        Time.timeScale = 1.0f; //return to normal
        SceneManager.LoadScene("Hub Scene");
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Player")
        {
            if(collision.gameObject.GetComponent<RepairPlayerScript>().Scrap > 0)
            {
                // The boost reads the helper's scrap before the line below zeroes it, so this
                // order matters.
                ApplyBoostMod(collision.gameObject.GetComponent<RepairPlayerScript>().BSTMods,collision.gameObject.GetComponent<RepairPlayerScript>().Scrap);
                
            }
        }
        else if(collision.gameObject.tag == "Enemy")
        {
            Enemy = collision.gameObject;
            InRange = true;
            
        }
        if(collision.gameObject.tag == "Player"){Players.Add(collision.gameObject.transform);collision.gameObject.GetComponent<RepairPlayerScript>().Scrap = 0;}
    }
    void OnTriggerExit2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Enemy")
        {
            InRange = false;
        }
        if(collision.gameObject.tag == "Player"){Players.Remove(collision.gameObject.transform);}
    }
    private void ApplyBoostMod(sbyte Mod, float Scrap)//damage, health, speed
    {
        switch(Mod)
        {
            case 2:
            // With 3 scrap and HealthBoost 10, health rises by 30, capped at MaxHealth; the damage
            // and speed boosts have no cap.
            Health += (Scrap * HealthBoost);
            if(Health > MaxHealth){Health = MaxHealth;}
            break;
            case 3:
            DMod += (Scrap * DamageMod);
            break;
            case 4:
            SMod += (Scrap * SpeedMod);
            break;
            default:Debug.Log("Shit Fucked Up!");
            break;
        }
    }
}
