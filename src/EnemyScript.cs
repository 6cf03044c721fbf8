/*
 * Moves an enemy sideways at EnemySpeed, turns it back at ledges, and takes hits through
 * damageEnemy. FixedUpdate turns the enemy to face its direction of travel and sets its horizontal
 * velocity unless a knockback is running. A hit starts the knockedBack coroutine, which holds
 * isBeingKnockedBack for its length. At zero health or below, the enemy is replaced by a fresh
 * copy at its start position.
 */
using System.Collections;
using UnityEngine;

public class EnemyScript : MonoBehaviour
{
    Rigidbody2D enemyRB;

    enum enemyType { flying, based };[SerializeField] private enemyType Type;


    [Header("RayCast")]
    [SerializeField] private LayerMask GroundLayer;
    [SerializeField] private float rayCastOffsetX;
    [SerializeField] private float rayCastOffsetY;
    [SerializeField] private float rayCastDistance;
    
    [Header("Movement")]
    [SerializeField] private float EnemySpeed;
    [SerializeField] private bool canTurn;
    public Vector3 startPosition;
    [Header("Damage")]
    [SerializeField] private float stunMS;
    public bool isBeingKnockedBack;
    [SerializeField] private int EnemyHealth;
    int startHealth;
    public int Damage;

   Animator enemyAnim;
    

    void Start()
    {
        startPosition = transform.position;
        startHealth = EnemyHealth;
        enemyRB = GetComponent<Rigidbody2D>();
        enemyAnim = GetComponentInChildren<Animator>();

    }


    void FixedUpdate()
    {


        // canTurn acts as a latch that re-arms only while both rays hit ground, so walking off an
        // edge reverses the speed once rather than on every step.
        if (completelyGround()) { canTurn = true; }
        else if (canTurn) {
            Debug.LogWarning("Yes, I CAN");
            EnemySpeed = EnemySpeed * -1;
            canTurn = false;
        }

        if (EnemySpeed < 0)
        {
            
            transform.rotation = Quaternion.Euler(0, 180, 0);

        }
        else if (EnemySpeed > 0)
        {
            
            transform.rotation = Quaternion.Euler(0, 0, 0);
        }

        if (!isBeingKnockedBack)
        {
            enemyRB.linearVelocity = new Vector2(EnemySpeed, enemyRB.linearVelocityY);
        }

    }

    private bool completelyGround()
    {

        // During knockback the check reports not grounded, and because knockedBack has cleared
        // canTurn, this causes no turn.
        if (!isBeingKnockedBack)
        {
            Vector3 leftOrigin = transform.position - new Vector3(rayCastOffsetX, rayCastOffsetY, 0);

            Debug.DrawRay(leftOrigin, Vector2.down * rayCastDistance, Color.red);

            Vector3 rightOrigin = transform.position - new Vector3(-rayCastOffsetX, rayCastOffsetY, 0);

            Debug.DrawRay(rightOrigin, Vector2.down * rayCastDistance, Color.red);



            // Both rays must hit, so the enemy turns as soon as either side is over an edge.
            return Physics2D.Raycast(leftOrigin, Vector2.down, rayCastDistance, GroundLayer) && Physics2D.Raycast(rightOrigin, Vector2.down, rayCastDistance, GroundLayer);
        }
        return false;
    }

    public void damageEnemy(int DamageAmmount,GameObject Knocker,float KnockPower)
    {
        EnemyHealth = EnemyHealth - DamageAmmount;
        if (EnemyHealth <= 0) {
            enemyDeath();
        }
        else
        {
            StartCoroutine(knockedBack(Knocker,KnockPower));
        }
    }

    IEnumerator knockedBack(GameObject Knocker, float KnockPower)
    {
        isBeingKnockedBack = true;
        canTurn = false;
        enemyRB.linearVelocity = Vector3.zero;
        Debug.Log(Type);
        if(Type == enemyType.based)
        {
             enemyAnim.SetTrigger("Base Damage");
        }
             // The push is measured from a point 1.3 units behind the attacker along its right
             // vector. With the attacker at x 0 facing right and the enemy at x 1, the direction
             // is 2.3, a push to the right.
             Vector3 direction = transform.position - (Knocker.transform.position - Knocker.transform.right * 1.3f);
        direction.y = 0;
        Debug.Log("Dir:" + direction);


        // The patrol direction is made to match the push, so the enemy keeps walking the way it
        // was knocked.
        if (Mathf.Sign(direction.x) != Mathf.Sign(EnemySpeed))
        {
            EnemySpeed = EnemySpeed * -1;
        }
        enemyRB.AddForce((direction.normalized * 100 * KnockPower),ForceMode2D.Impulse);
        enemyRB.AddForce((Vector3.up * 100 * KnockPower), ForceMode2D.Impulse);
        // The velocity read here is stored and the body is held still for stunMS/100 seconds
        // (stunMS 20 gives 0.2 s). The stored velocity is then restored.
        Vector3 prevVel = enemyRB.linearVelocity;
 
        enemyRB.linearVelocity = Vector3.zero;   

        yield return new WaitForSeconds(stunMS / 100);
        enemyRB.linearVelocity = prevVel;
 
        // Patrol control returns one second after the stun ends.
        yield return new WaitForSeconds(1);
        isBeingKnockedBack = false;
    }

    private void enemyDeath()
    {
        // Death respawns a copy at the position recorded in Start, with the health recorded there
        // and no knockback. The copy records its own start when it starts, so later respawns use
        // the same spot.
        EnemyHealth = startHealth;
        isBeingKnockedBack = false;
        // The reset comes before Instantiate because the copy starts from this object's current
        // field values.
        Instantiate(gameObject, startPosition, Quaternion.identity);
        Destroy(gameObject);
    }
}
