/*
 * Plays the example's scene through typed input lines and checks players, enemies, pickups, the
 * camera and time scale against the numbers each job expects. The constructor rebuilds the scene
 * for every test and routes standard error into a log, which some tests search for printed lines.
 * Play, Got, EnemyHealth and HitEnemyAt are the only ways the tests drive and read the scene apart
 * from setting fields directly. Tests run one at a time because Console.SetError, Time.timeScale
 * and the engine reset act on process-wide state.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static PlayerMovement.state;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The jobs of shared/jobs.md, then the rules they rest on, played in the example's scene with
/// typed lines as a user plays them.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Receives everything written to standard error, so tests can search it for the "PLV:"
    /// knockback line and the "Error:" messages.
    /// </summary>
    readonly StringWriter log = new StringWriter();
    readonly GameObject player;
    /// <summary>
    /// Not readonly: the enemy dies and respawns in one test, and that test points this at the
    /// "Enemy(Clone)" object.
    /// </summary>
    GameObject enemy;
    readonly Rigidbody2D playerRB;
    readonly PlayerMovement movement;
    readonly Slider health;

    /// <summary>
    /// xUnit makes a new instance for every test, so each test starts from a reset engine and a
    /// freshly built scene.
    /// </summary>
    public JobTests()
    {
        Engine.Reset();
        // Set before Scene.Build, so anything written to standard error while the scene is built
        // also lands in the log.
        Console.SetError(log);
        Scene.Build();
        player = GameObject.Find("Player");
        enemy = GameObject.Find("Enemy");
        playerRB = player.GetComponent<Rigidbody2D>();
        movement = player.GetComponent<PlayerMovement>();
        health = GameObject.Find("Health Bar").GetComponent<Slider>();
    }

    /// <summary>
    /// Fails the test whenever Program.Play returns anything other than null for the line.
    /// </summary>
    static void Play(string line) { Assert.Null(Program.Play(line)); }

    /// <summary>
    /// Looks the object up by name on each call, so it still works after objects are destroyed or
    /// cloned.
    /// </summary>
    static bool Got(string name, string parameter) => GameObject.Find(name).GetComponent<Animator>().GetBool(parameter);

    /// <summary>
    /// Read by field name through Scene.Get and returned as object, so the loop further down
    /// compares it with Equals.
    /// </summary>
    object EnemyHealth => Scene.Get(enemy.GetComponent<EnemyScript>(), "EnemyHealth");

    /// <summary>
    /// Moves the enemy to x, fires, then runs one more step, because callers assert straight after
    /// the hit.
    /// </summary>
    void HitEnemyAt(float x)
    {
        enemy.transform.position = new Vector3(x, 0, 0);
        Play("fire");
        Play(" 1");
    }

    [Fact]
    public void RunMovesAndFacesTheWayOfTheRun()
    {
        Play("right 10");
        Assert.Equal(5, playerRB.linearVelocity.x);
        Assert.True(player.transform.right.x > 0.99f && Got("Player", "isRunning"));
        Play("left 10");
        Assert.Equal(-5, playerRB.linearVelocity.x);
        Assert.True(player.transform.right.x < -0.99f);
        Play(" 1");
        Assert.False(Got("Player", "isRunning"));
    }

    [Fact]
    public void JumpOnceFromTheGroundAndCutShortOnRelease()
    {
        Play("jump");
        Assert.Equal(20, playerRB.linearVelocity.y);
        Play("jump");
        Assert.True(playerRB.linearVelocity.y < 19 && Got("Player", "isJumping"));
        Play(" 1");
        float rising = playerRB.linearVelocity.y;
        Play(" 1");
        // The bound 9.81 * 6 * 0.02 + 0.3 ≈ 1.48 is more than gravity at scale 6 removes in a 0.02
        // s step, so the drop must come from releasing the jump early.
        Assert.True(rising - playerRB.linearVelocity.y > 9.81f * 6 * 0.02f + 0.3f);
        Play(" 15");
        Assert.True(Got("Player", "isFalling"));
    }

    [Fact]
    public void JumpInsideCoyoteTimeOnly()
    {
        Play(" 1");
        player.transform.position = new Vector3(-8, 3, 0);
        Play("jump");
        Assert.Equal(20, playerRB.linearVelocity.y);
        player.transform.position = new Vector3(-8, 6, 0);
        playerRB.linearVelocity = Vector2.zero;
        // After eight steps of falling from y 6, jump must leave the velocity negative, so it is
        // refused.
        Play(" 8");
        Play("jump");
        Assert.True(playerRB.linearVelocity.y < 0);
    }

    [Fact]
    public void DashRunsTenTimesFasterWithoutGravityThenReloads()
    {
        Play("left 2");
        Play("left dash");
        Assert.Equal(-50, playerRB.linearVelocity.x);
        Assert.Equal(0, playerRB.gravityScale);
        // Six steps after the dash the player is back to normal and running at -5.
        Play("left 6");
        Assert.Equal(normal, movement.currentState);
        Assert.Equal(-5, playerRB.linearVelocity.x);
        // Four more steps are still too few for the dash to come back, but twenty more are enough.
        Play("left 4");
        Play("left dash");
        Assert.Equal(-5, playerRB.linearVelocity.x);
        Play("left 20");
        Play("left dash");
        Assert.Equal(-50, playerRB.linearVelocity.x);
    }

    [Fact]
    public void AttackHitsAnEnemyAndStunsThePlayerBriefly()
    {
        Play(" 1");
        HitEnemyAt(1.6f);
        Assert.Equal(2, EnemyHealth);
        Assert.Equal(hitstun, movement.currentState);
        Play(" 3");
        Assert.Equal(normal, movement.currentState);
        Play(" 10");
        Assert.Null(GameObject.Find("Attack Right"));
    }

    [Fact]
    public void AttackInTheAirHoldingDownUsesTheDownHitBoxAndGivesAnExtraJump()
    {
        // Holding down on the ground still uses the right-hand hit box; the down hit box needs the
        // player in the air.
        Play("down fire");
        Assert.NotNull(GameObject.Find("Attack Right"));
        Assert.Null(GameObject.Find("Attack Down"));
        Play(" 20");
        player.transform.position = enemy.transform.position + new Vector3(0.2f, 2.5f, 0);
        Play("down fire");
        // Steps with down held until the health is no longer 3, giving up after 20 steps.
        for (int i = 0; i < 20 && EnemyHealth.Equals(3); i++) { Play("down"); }
        Assert.Equal(2, EnemyHealth);
        Play(" 3");
        Play("jump");
        Assert.Equal(20, playerRB.linearVelocity.y);
    }

    [Fact]
    public void HitStunReturnsToTheStateBeforeIt()
    {
        Play(" 1");
        movement.currentState = God;
        HitEnemyAt(1.6f);
        Assert.Equal(hitstun, movement.currentState);
        Play(" 3");
        Assert.Equal(God, movement.currentState);
    }

    [Fact]
    public void EnemyPatrolsAndTurnsOnceAtALedge()
    {
        Rigidbody2D enemyRB = enemy.GetComponent<Rigidbody2D>();
        Play(" 10");
        Assert.Equal(2, enemyRB.linearVelocity.x);
        Assert.True(enemy.transform.right.x > 0.99f);
        // By 150 steps the enemy has turned once, and the next ten steps carry it more than 0.3 to
        // the left, so it does not flip back.
        Play(" 150");
        Assert.Equal(-2, enemyRB.linearVelocity.x);
        Assert.True(enemy.transform.right.x < -0.99f);
        float x = enemy.transform.position.x;
        Play(" 10");
        Assert.True(enemy.transform.position.x < x - 0.3f);
    }

    [Fact]
    public void EnemyIsKnockedAwayThenDiesAndRespawnsAtItsStart()
    {
        Rigidbody2D enemyRB = enemy.GetComponent<Rigidbody2D>();
        Play(" 1");
        HitEnemyAt(1.6f);
        Assert.True(Got("Enemy Sprite", "Base Damage"));
        Assert.Equal(0, enemyRB.linearVelocity.x);
        // The enemy stands still right after the hit, and twelve steps later it has been pushed
        // right, away from the player at the origin.
        Play(" 12");
        Assert.True(enemyRB.linearVelocity.x > 0 && enemy.transform.position.x > 1.7f);
        Play(" 60");
        Assert.Equal(2f, Scene.Get(enemy.GetComponent<EnemyScript>(), "EnemySpeed"));
        // The enemy starts with health 3, so this hit and the next one kill it.
        HitEnemyAt(1.6f);
        Play(" 20");
        HitEnemyAt(1.6f);
        Assert.Null(GameObject.Find("Enemy"));
        enemy = GameObject.Find("Enemy(Clone)");
        Assert.Equal(new Vector3(6, 0, 0), enemy.transform.position);
        Assert.Equal(3, EnemyHealth);
        Play(" 1");
        Assert.Equal(2, Mathf.Abs(enemy.GetComponent<Rigidbody2D>().linearVelocity.x));
    }

    [Fact]
    public void EnemyContactHurtsAndKnocksBackThePlayerAndZeroHealthRespawns()
    {
        enemy.transform.position = new Vector3(0.9f, 0, 0);
        Play(" 1");
        Assert.Equal(4, health.value);
        Assert.True(Got("Main Camera", "CamShake") && Got("Damage Overlay", "Ouch"));
        // Knockback from an enemy on the right is -10 in x and 10 in y.
        Assert.Contains("PLV:(-10.00, 10.00)", log.ToString());
        Play(" 40");
        health.value = 1;
        // Health 1 and one more touch empties it, which sends the player to the origin with health
        // 5.
        enemy.transform.position = player.transform.position + new Vector3(0.9f, 0, 0);
        Play(" 1");
        Assert.Equal(Vector3.zero, player.transform.position);
        Assert.Equal(5, health.value);
    }

    [Fact]
    public void KnockbackIsAwayFromAnEnemyOnTheLeft()
    {
        enemy.transform.position = new Vector3(-0.9f, 0, 0);
        Play(" 1");
        Assert.Contains("PLV:(10.00, 10.00)", log.ToString());
    }

    [Fact]
    public void DashingThroughAnEnemyTakesNoDamage()
    {
        enemy.transform.position = new Vector3(-2.5f, 0, 0);
        Play("left 2");
        Play("left dash 5");
        Assert.True(player.transform.position.x < enemy.transform.position.x - 1);
        Assert.Equal(5, health.value);
    }

    [Fact]
    public void CoinPickupCountsAndLeavesACopy()
    {
        Play("left 40");
        Assert.Equal(1, UnityEngine.Object.FindAnyObjectByType<GameManager>().coinAmmount);
        Assert.Equal("1", GameObject.Find("GameManager").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Equal(new Vector3(-6, 3, 0), GameObject.Find("Coin(Clone)").transform.position);
    }

    [Fact]
    public void HealthPickupHealsUpToTheMaximum()
    {
        health.value = 4;
        Play("right 30");
        Assert.Equal(5, health.value);
    }

    [Fact]
    public void CameraFollowsWithEaseAndStaysAboveTheFloor()
    {
        Transform camera = GameObject.Find("Main Camera").transform;
        player.transform.position = new Vector3(20, -5, 0);
        Play(" 1");
        // One step after the jump to x 20, the camera is only at x 2, so it eases toward the
        // player.
        Assert.Equal(2, camera.position.x, 3);
        Play(" 100");
        Assert.Equal(20, camera.position.x, 2);
        // The player is at y -5, but the camera stops at -0.5.
        Assert.Equal(-0.5f, camera.position.y, 3);
    }

    [Fact]
    public void EachQPressSlowsTimeTenfold()
    {
        Play("q 3");
        Assert.Equal(0.1f, Time.timeScale, 5);
        Play("q");
        Assert.Equal(0.01f, Time.timeScale, 5);
    }

    [Fact]
    public void StatesMoveThePlayerAndUnknownNamesAreErrors()
    {
        movement.currentState = God;
        Play(" 5");
        // In God state the speed is 3, and five steps reach x 0.3, which fits steps of 0.02 s.
        Assert.Equal(3, playerRB.linearVelocity.x);
        Assert.Equal(0.3f, player.transform.position.x, 3);
        movement.PlayAnimation("Death");
        Play(" 1");
        Assert.Equal(death, movement.currentState);
        Assert.True(player.transform.position.y < -100);
        movement.PlayAnimation("Fly");
        Assert.Contains("Error: Fly is Not an Animation trigger", log.ToString());
        // 9 names no state, so the error message calls it N/A.
        movement.currentState = (PlayerMovement.state)9;
        Play(" 1");
        Assert.Contains("Error: N/A does not lead to any physics", log.ToString());
    }
}
