/*
 * When this hitbox touches an object tagged Enemy, the parent PlayerMovement enters hit stun and
 * the enemy takes 1 damage with knockingPower as knockback.
 */
using UnityEngine;

public class AttackScript : MonoBehaviour
{
    private PlayerMovement s_PlayerMovement; // Reference to the Script

    [SerializeField] private float knockingPower;


    void Start()
    {
        s_PlayerMovement = gameObject.GetComponentInParent<PlayerMovement>();
    }


    private void OnTriggerEnter2D(Collider2D collision)
    {
       
        

        if (collision.gameObject.CompareTag("Enemy"))
        {
            s_PlayerMovement.PlayAnimation("HitStun");
            // Refills the coyote timer to 1 second, so the player can jump again in midair after a
            // hit.
            s_PlayerMovement.coyoteLeft = 1;
            Debug.Log("PWO");
            collision.gameObject.GetComponent<EnemyScript>().damageEnemy(1, gameObject,knockingPower);
        }
        
    }


}
