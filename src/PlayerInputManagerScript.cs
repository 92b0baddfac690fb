/*
 * Shared count of joined players, which each new player prefab increments to learn its number.
 */
using UnityEngine;

public class PlayerInputManagerScript : MonoBehaviour
{
    public int PlayerCount;  
}
