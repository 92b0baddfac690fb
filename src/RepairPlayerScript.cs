/*
 * Moves a helper player from input, tracks its health, and lets it be downed and then revived by
 * another helper. Being downed sets its speed to zero and tints the sprite red. Revival restores
 * health, speed and the stored colour.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class RepairPlayerScript : MonoBehaviour
{
    //---<PUBLIC STUFF>---//
    public float MaxHealth;
    public float Speed;
    public float MaxScrap;
    public float Scrap;
    public sbyte BSTMods;
    //----<COMPONENT STUFF>---//
    public Rigidbody2D RBody;
    public SpriteRenderer Sprite;
    //---<PRIVATE STUFF>---//
    private Vector2 Direction;
    private Color SpriteColour;
    private float Health;
    private float StoreSpeed;
    private bool Dead;
    void Start()
    {
        Health = MaxHealth;
        StoreSpeed = Speed;
        Sprite = GetComponent<SpriteRenderer>();
        // The starting colour is kept so that revival can undo the red tint.
        SpriteColour = Sprite.color;
    }
    void FixedUpdate()
    {
        MovePlayer();
    }
    void OnMove(InputValue Value)
    {
        Direction = Value.Get<Vector2>();
    }
    void MovePlayer()
    {
        // With Speed at zero after death, this holds the body still while input keeps arriving.
        RBody.velocity = Direction * Speed * Time.deltaTime;
    }
    public void TakeDamage(float Damage)
    {
        Health -= Damage;
        if(Health < 1){Death();}
    }
    public void Death()
    {
        Speed = 0;
        Dead = true;
        Sprite.color = Color.red;
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Player")
        {
            // A dead helper is revived at full health when another helper carrying scrap touches it,
            // costing that helper one scrap.
            if(collision.gameObject.name != "Tank"){if(Dead == true && collision.gameObject.GetComponent<RepairPlayerScript>().Scrap > 0)
            {
                // The reviving helper pays one scrap from its own script, and the Tank is ruled
                // out before that lookup.
                collision.gameObject.GetComponent<RepairPlayerScript>().Scrap --;
                Dead = false;
                Health = MaxHealth;
                Speed = StoreSpeed;
                Sprite.color = SpriteColour;
            }}
        }
    }
}
