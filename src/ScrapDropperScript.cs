/*
 * Gives scrap to helpers hit by this particle system: each collision with a Player-tagged object
 * not named Tank adds one scrap, until that helper reaches its MaxScrap.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScrapDropperScript : MonoBehaviour
{
    public ParticleSystem PSystem;
    public List<ParticleCollisionEvent> Collisionevents;
    private void Start()
    {
        PSystem = GetComponent<ParticleSystem>();
        Collisionevents = new List<ParticleCollisionEvent>();
    }
    private void OnParticleCollision(GameObject other)
    {
        if(other.gameObject.transform.tag == "Player")
        {
            if(other.gameObject.name != "Tank")
            {
                // The cap check is strict, so with MaxScrap 5 a helper stops gaining at exactly 5.
                if(other.gameObject.GetComponent<RepairPlayerScript>().Scrap < other.gameObject.GetComponent<RepairPlayerScript>().MaxScrap)
                {
                    other.gameObject.GetComponent<RepairPlayerScript>().Scrap ++;
                }
            }
        }
    }
}
