/*
 * Deals damage to players struck by this object's particles, using either its own Damage or the
 * boss's current Damage.
 */
using UnityEngine;

public class BossPSScript : MonoBehaviour
{
    public bool InheritDamage;
    public GameObject Boss;
    public float Damage;
    private void OnParticleCollision(GameObject other)
    {
        if(InheritDamage == true){ApplyDamage(other, Boss.GetComponent<BossScript>().Damage);}
        else{ApplyDamage(other,Damage);}
    }
    private void ApplyDamage(GameObject Other, float Damage)
    {
        if(Other.tag == "Player")
        {
            // The object named Tank takes hits through its tank script, and every other
            // Player-tagged object through its helper script.
            if(Other.gameObject.name == "Tank"){Other.GetComponent<TankPlayerScript>().TakeDamage(Damage);}
            else{Other.GetComponent<RepairPlayerScript>().TakeDamage(Damage);}
        }
    }
}
