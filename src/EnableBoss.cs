/*
 * Any collider entering this trigger switches the boss on, with no tag check.
 */
using UnityEngine;

public class EnableBoss : MonoBehaviour
{
    public GameObject Boss;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        Boss.GetComponent<BossScript>().BossEnabled = true;
    }
}
