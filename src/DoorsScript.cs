/*
 * Counts down boss kills for one door. When none remain, an ordinary door removes itself, while an
 * end-game door slows time and then returns to the hub scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
public class DoorsScript : MonoBehaviour
{
    public int BossesLeft;
    public bool endGame;
    public void BossKilled()
    {
        BossesLeft--;
        if(BossesLeft < 1)
        {
            if(endGame == false){Destroy(this.gameObject);}
            else
            {
                // WaitForSeconds runs on scaled time, so the 17 seconds at a time scale of 0.2
                // last about 85 real seconds.
                Time.timeScale = 0.2f;
                StartCoroutine(DeathTimer());
            }
        }
    }
    private IEnumerator DeathTimer()
    {
        yield return new WaitForSeconds(17);
        Time.timeScale = 1.0f; //return to normal
        SceneManager.LoadScene("Hub Scene");
    }
}
