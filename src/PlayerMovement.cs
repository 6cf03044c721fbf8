/*
 * Drives the player from input. Update reads the movement, jump, attack, dash and slow-motion
 * keys, and every physics step runs stateCor to apply the velocity and gravity of currentState.
 * States are entered through PlayAnimation or by stateCor itself. Grounding uses two downward
 * rays, and a coyote timer allows a jump shortly after leaving ground. Touching an enemy in the
 * normal state costs health through PlayerHealth and launches the player away, with movement
 * disabled until landing.
 */
using System.Collections;
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{

    Rigidbody2D playerRB;
    PlayerHealth s_playerHealth;

    public enum state { normal, dash, hitstun, death, God }

    public state currentState;
    [Header("Godmode")]
    [SerializeField] Vector3 godmodeLv;

    [Header("Ground Check")]
    [SerializeField] private LayerMask GroundLayer;
    [SerializeField] private float rayCastOffsetX;
    [SerializeField] private float rayCastOffsetY;

    [Header("Movement")]
    [SerializeField] private float playerMoveSpeed;
    [SerializeField] private float playerJumpForce;
    [SerializeField] private float rayCastDistance;
    [SerializeField] private float enemyKbPower;
    public float coyoteSeconds;
    /// <summary>
    /// Counts down by frame time in Update and is refilled to coyoteSeconds while grounded. A jump
    /// is allowed while it is above zero, and AttackScript sets it to 1 on each hit.
    /// </summary>
    public float coyoteLeft;
    Vector2 playerInput;

    /// <summary>
    /// Cleared by an enemy hit. While false, the normal state leaves horizontal velocity to physics
    /// and jumps are refused.
    /// </summary>
    public bool canMove = true;

    [Header("Dash")]
    [SerializeField] private bool canDash = true;
    [SerializeField] private float dashTime;
    [SerializeField] private float dashReload;

    [Header("Attack")]
    [SerializeField] private GameObject attackHitBoxRight;
    [SerializeField] private GameObject attackHitBoxDown;
    [SerializeField] private bool canAttack = true;
    [SerializeField] private float attackDuration;

    [Header("Animation")]
    [SerializeField] private Animator playerAnimator;
    [SerializeField] private Animator swordAnimator;
    [SerializeField] private GameObject swordSlash;
    
    /// <summary>
    /// Holds the state from before hitstun so the hitstun case can return to it.
    /// </summary>
    state prevState;


    void Start()
    {
        playerRB = GetComponent<Rigidbody2D>();
        s_playerHealth = GetComponent<PlayerHealth>();
    }

    // Update is called once per frame
    void Update()
    {
        // The input is scaled by speed here, so playerInput.x is the target horizontal velocity,
        // not the raw axis.
        playerInput.x = Input.GetAxisRaw("Horizontal") * playerMoveSpeed;

        if (IsGrounded())
        {
            coyoteLeft = coyoteSeconds;
        }

        if (Input.GetButtonDown("Jump"))
        {
            if (IsGrounded() || coyoteLeft > 0)
            {
                if (canMove)
                {
                    // Emptying the timer prevents a second midair jump inside the same coyote
                    // window.
                    coyoteLeft = 0;
                    Jump();
                }
                else { Debug.Log("noGround"); }

            }
            else { Debug.Log("noGround"); }
        }

        if (playerRB.linearVelocity.y > 0 && !Input.GetButton("Jump"))
        {
            // Releasing jump while rising pushes down each frame, so a short press gives a lower
            // jump.
            playerRB.AddForce(-transform.up * 20);
        }

        if (Input.GetButtonDown("Fire1"))
        {
          
            Debug.Log("HYAH");
            StartCoroutine(Attack());
        }

        if (Input.GetKeyDown(KeyCode.Q))
        {
            // Each press slows time tenfold again, e.g. 1 to 0.1 to 0.01.
            Time.timeScale = Time.timeScale * 0.1f;
        }

        coyoteLeft -= Time.deltaTime;

        if (Input.GetButtonDown("Dash") && canDash) {
            PlayAnimation("Dash");
        }

        // Movement returns only when vertical speed is within 0.1 of zero and a ray hits ground,
        // which means after landing.
        if (playerRB.linearVelocity.y < 0.1f && playerRB.linearVelocity.y > -0.1f)
        {
            if (IsGrounded())
            {
                canMove = true;
            }
        }

        PlayAnimation("N/A");
    }

    private void FixedUpdate()
    {
        // Applies the physics of currentState once per physics step; the N/A argument leaves the
        // state unchanged.
        StartCoroutine(stateCor("N/A"));
    }

    bool IsGrounded()
    {
        Vector3 leftOrigin = transform.position - new Vector3(rayCastOffsetX, rayCastOffsetY, 0);

        Debug.DrawRay(leftOrigin, Vector2.down * rayCastDistance, Color.red);

        Vector3 rightOrigin = transform.position - new Vector3(-rayCastOffsetX, rayCastOffsetY, 0);

        Debug.DrawRay(rightOrigin, Vector2.down * rayCastDistance, Color.red);



        return Physics2D.Raycast(leftOrigin, Vector2.down, rayCastDistance, GroundLayer) || Physics2D.Raycast(rightOrigin, Vector2.down, rayCastDistance, GroundLayer);

    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Contact damage is taken only in the normal state; in other states, a grounded contact
        // just restores movement.
        if (collision.gameObject.CompareTag("Enemy") && currentState == state.normal)
        {
            int Damage = collision.gameObject.GetComponent<EnemyScript>().Damage;
            s_playerHealth.loseHealth(Damage);
            canMove = false;

            // new GameObject adds an object named Guy to the scene, and Instantiate clones it as
            // hand 2 units below the enemy. Both are destroyed below.
            GameObject hand = Instantiate(new GameObject("Guy"), collision.transform.position + (Vector3.down * 2), Quaternion.identity);
            transform.parent = hand.transform;
            playerRB.linearVelocity = Vector2.zero;
            // With the player parented to hand, localPosition is its offset from that point, so
            // the impulse points away from and above the enemy. An enemy at (0,0) and player at
            // (1,0) give an offset of (1,2), multiplied by enemyKbPower.
            playerRB.AddForce(transform.localPosition * enemyKbPower, ForceMode2D.Impulse);
            if(playerRB.linearVelocity.y > 25)
            {
                playerRB.linearVelocity = new Vector2(GetComponent<Rigidbody2D>().linearVelocity.x, 25f);
            }
            else if(playerRB.linearVelocity.y < 10)
            {
                playerRB.linearVelocity = new Vector2(GetComponent<Rigidbody2D>().linearVelocity.x, 10f);
            }
            // Horizontal knockback is raised to at least 10, on the side away from the enemy.
            if(Mathf.Abs(playerRB.linearVelocity.x) < 10)
            {
                // Mathf.Sign returns 1 for zero, so a purely vertical launch is pushed 10 to the
                // right.
                playerRB.linearVelocity = new Vector2(Mathf.Sign(playerRB.linearVelocity.x) * 10f, GetComponent<Rigidbody2D>().linearVelocity.y);
            }
            Debug.Log("PLV:" + playerRB.linearVelocity);
            transform.parent = null;
            Destroy(GameObject.Find("Guy"));
            Destroy(hand);
        }
        else if (IsGrounded()) canMove = true;
    }


    IEnumerator Attack()
    {
        if (canAttack) {
            canAttack = false;
            swordAnimator.SetTrigger("SwordSlash");

            // A down attack needs the player airborne and holding down; every other case is a
            // forward attack.
            if(!IsGrounded() && Input.GetAxisRaw("Vertical") < 0)
            {
                PlayAnimation("AttackDown");

                swordSlash.transform.localRotation = Quaternion.Euler(0, 0, -90);

                attackHitBoxDown.SetActive(true);

                yield return new WaitForSeconds(attackDuration);

                attackHitBoxDown.SetActive(false);

            }
            else
            {
                PlayAnimation("AttackForward");

                // Copying the player's world rotation makes the slash face the same way as the
                // player.
                swordSlash.transform.rotation = transform.rotation;

                attackHitBoxRight.SetActive(true);

                yield return new WaitForSeconds(attackDuration);

                attackHitBoxRight.SetActive(false);
            }
        


            // This cooldown runs after the hitbox closes, so attacks start at most once every 2 ×
            // attackDuration.
            yield return new WaitForSeconds(attackDuration);

            canAttack = true;
        }
    }

    public void Jump()
    {
        // Zeroing velocity first gives every jump the same launch, whatever the player's speed
        // before.
        playerRB.linearVelocity = Vector2.zero;
        playerRB.AddForce(transform.up * playerJumpForce, ForceMode2D.Impulse);
    }

    public void PlayAnimation(string AnimationName)
    {
        // Dash, Death and HitStun go to stateCor, whose case-insensitive parse turns them into
        // dash, death and hitstun. The attack names only fire animator triggers.
        if (AnimationName != "N/A") {
            switch (AnimationName)
            {
                case "Dash":
                    playerAnimator.SetTrigger(AnimationName);

                    StartCoroutine(stateCor(AnimationName));
                    break;

                case "AttackForward":
                    playerAnimator.SetTrigger(AnimationName);
                    break;
                    case "AttackDown":
                    playerAnimator.SetTrigger(AnimationName);
                    break;
                case "Death":
                    StartCoroutine(stateCor(AnimationName));
                    break;

                case "HitStun":
                    StartCoroutine(stateCor(AnimationName));break;
                default:
                    Debug.LogError(AnimationName + " is Not an Animation trigger");break;
            }
        }


        if (playerInput.x != 0)
        {
            playerAnimator.SetBool("isRunning", true);
        }
        else playerAnimator.SetBool("isRunning", false);
        if (playerRB.linearVelocity.y > 0.01f)
        {
            playerAnimator.SetBool("isJumping", true);
        }
        else playerAnimator.SetBool("isJumping", false);

        if (playerRB.linearVelocity.y < -0.01f)
        {
            playerAnimator.SetBool("isFalling", true);

        }
        else playerAnimator.SetBool("isFalling", false);
        
    }



    IEnumerator stateCor(string NewState)
    {
        // prevState is not overwritten during hitstun, so a hit during hitstun still returns to
        // the state from before the first hit.
        if(currentState != state.hitstun)
        {
            prevState = currentState;  
        }
        
        if(NewState != "N/A")
        {
            if(System.Enum.TryParse(NewState,true, out state stateEnum))
            {
                currentState = stateEnum;
            }
            else
            {
                Debug.LogError("Invalid state: " + NewState);
            }
        }


        

        switch (currentState)
        {
            case state.normal:
                // Horizontal velocity follows input only when canMove is set; vertical speed is
                // kept from physics.
                if (canMove)
                {
                    playerRB.linearVelocity = new Vector2(playerInput.x, GetComponent<Rigidbody2D>().linearVelocity.y);
                }
                

                if (playerInput.x < 0)
                {
                    transform.rotation = Quaternion.Euler(0, 180, 0);
                }
                if (playerInput.x > 0)
                {
                    transform.rotation = Quaternion.Euler(0, 0, 0);
                }
                playerRB.gravityScale = 6;
                break;

            case state.dash:

                canDash = false;

                // Dash speed is ten times the input velocity, so a dash with no horizontal input
                // has no horizontal speed. Gravity is off for the dash.
                playerRB.linearVelocity = new Vector2(playerInput.x * 10, GetComponent<Rigidbody2D>().linearVelocity.y);

                playerRB.gravityScale = 0;

                yield return new WaitForSeconds(dashTime);

                // After dashTime the state switches to normal, and canDash returns only after a
                // further dashReload.
                StartCoroutine(stateCor("normal"));

                yield return new WaitForSeconds(dashReload);

                canDash = true;

                break;

            case state.hitstun:

                playerRB.linearVelocity = Vector2.zero;
                playerRB.gravityScale = 0;

                // Hitstun freezes the player for 0.05 seconds, then restores prevState.
                yield return new WaitForSeconds(0.05f);

                currentState = prevState;
                break;
            case state.death:
                playerRB.linearVelocityX = 0;
                playerRB.gravityScale = 99999;
                break;
            case state.God:
                playerRB.linearVelocity = godmodeLv;
                break;
            default: Debug.LogError(NewState + " does not lead to any physics"); break;
        }
    }
}
