/*
 * Assigns a role to each newly spawned player prefab by the order in which it joined. Start bumps
 * the shared counter and reads it back, so the first prefab becomes player 1 and later ones become
 * 2 to 4. Player 1 moves the tank and all helper objects onto its first child. Players 2 to 4 each
 * move one helper onto a named child and set that child's boost kind. In each case the child in
 * use is detached and the prefab root is destroyed.
 */
using UnityEngine;

public class PlayerPrefabScript : MonoBehaviour
{
    public int PlayerCount; 
    private GameObject PIM;
    private GameObject Tank;
    private GameObject Helper1;
    private GameObject Helper2;
    private GameObject Helper3;
    private void Start()
    {
        // Translate works in local space by default, so this shifts the prefab one unit back along
        // its own z axis.
        this.transform.Translate(0,0,-1);
        PIM = GameObject.Find("PlayerInputManager");
        Tank = GameObject.Find("TANK_GO");
        Helper1 = GameObject.Find("HELPER_1_GO");
        Helper2 = GameObject.Find("HELPER_2_GO");
        Helper3 = GameObject.Find("HELPER_3_GO");
        PIM.GetComponent<PlayerInputManagerScript>().PlayerCount ++;
        PlayerCount = PIM.GetComponent<PlayerInputManagerScript>().PlayerCount ;
        // A fifth or later prefab matches no case and keeps its whole hierarchy.
        if(PlayerCount == 1){SetPlayer1();}
        else if(PlayerCount == 2){SetPlayer2();}
        else if(PlayerCount == 3){SetPlayer3();}
        else if(PlayerCount == 4){SetPlayer4();}
    }
    private void SetPlayer1()
    {
        Tank.transform.parent = this.gameObject.transform.GetChild(0).transform;
        Helper1.transform.parent = this.gameObject.transform.GetChild(0).transform;
        Helper2.transform.parent = this.gameObject.transform.GetChild(0).transform;
        Helper3.transform.parent = this.gameObject.transform.GetChild(0).transform;
        Tank.transform.position = this.gameObject.transform.GetChild(0).position;
        Helper1.transform.position = this.gameObject.transform.GetChild(0).position;
        Helper2.transform.position = this.gameObject.transform.GetChild(0).position;
        Helper3.transform.position = this.gameObject.transform.GetChild(0).position;
        // Detaching child 0 before destroying the root keeps it alive, along with everything just
        // parented to it.
        this.gameObject.transform.GetChild(0).SetParent(null);
        Destroy(this.gameObject);
        Debug.Log("player 1");
    }
    private void SetPlayer2()
    {
        Helper1.transform.parent = this.gameObject.transform.Find("Repair1").transform;
        Helper1.transform.position = this.gameObject.transform.Find("Repair1").position;
        // BSTMods 2 selects the health boost in the tank's ApplyBoostMod; players 3 and 4 get 3
        // for damage and 4 for speed.
        this.gameObject.transform.GetChild(1).GetComponent<RepairPlayerScript>().BSTMods = 2;
        this.gameObject.transform.GetChild(1).SetParent(null);
        Destroy(this.gameObject);
        Debug.Log("player 2");
    }
    private void SetPlayer3()
    {
        Helper2.transform.parent = this.gameObject.transform.Find("Repair2").transform;
        Helper2.transform.position = this.gameObject.transform.Find("Repair2").position;
        this.gameObject.transform.GetChild(2).GetComponent<RepairPlayerScript>().BSTMods = 3;
        this.gameObject.transform.GetChild(2).SetParent(null);
        Destroy(this.gameObject);
        Debug.Log("player 3");
    }
    private void SetPlayer4()
    {
        Helper3.transform.parent = this.gameObject.transform.Find("Repair3").transform;
        Helper3.transform.position = this.gameObject.transform.Find("Repair3").position;
        this.gameObject.transform.GetChild(3).GetComponent<RepairPlayerScript>().BSTMods = 4;
        this.gameObject.transform.GetChild(3).SetParent(null);
        Destroy(this.gameObject);
        Debug.Log("player 4");
    }
}
