/*
 * Creates the playable scene's objects in code. Each GameObject constructed here joins the
 * engine's object list, so later frames step it and Find or tag lookups reach it. Box places an
 * object and gives it a box collider, and HitBox and PickUp build on Box. Private inspector fields
 * are filled through Set, and Program reads one back through Get. Build must run once before any
 * frame is stepped.
 */
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code the scene that Unity would load: a platform from x = -12 to 12 with its top at
/// y = -0.5, the player at the origin, a "based" enemy to the right, a coin and a health pickup.
/// </summary>
public static class Scene
{
    public const int GroundLayer = 6;

    public static void Build()
    {
        // Only bit 6 is set, giving 64; a raycast keeps a box only if the mask holds its layer's
        // bit, and only the ground object here is on layer 6.
        LayerMask ground = 1 << GroundLayer;
        // Centre y = -1 and height 1 put the top at -0.5, and width 24 spans x = -12 to 12; with
        // no Rigidbody2D it stays fixed and solid.
        Box(new GameObject("Ground") { layer = GroundLayer }, new Vector3(0, -1, 0), new Vector2(24, 1), false);

        Slider healthBar = new GameObject("Health Bar").AddComponent<Slider>();
        healthBar.maxValue = 5;
        healthBar.value = 5;

        // A 1 by 1 box at the origin reaches down to y = -0.5, so the player starts resting on the
        // ground's top.
        GameObject player = Box(new GameObject("Player") { tag = "Player" }, Vector3.zero, new Vector2(1, 1), false);
        player.AddComponent<Rigidbody2D>();
        Animator playerAnimator = player.AddComponent<Animator>();
        PlayerHealth health = player.AddComponent<PlayerHealth>();
        health.maxHealth = 5;
        Set(health, "healthCounter", healthBar);
        GameObject hitBoxRight = HitBox(player, "Attack Right", new Vector3(0.9f, 0, 0));
        GameObject hitBoxDown = HitBox(player, "Attack Down", new Vector3(0, -0.9f, 0));
        GameObject swordSlash = new GameObject("Sword Slash");
        // The parent setter keeps the world position, so the slash stays at the origin, which is
        // also where the player stands.
        swordSlash.transform.parent = player.transform;
        Animator swordAnimator = swordSlash.AddComponent<Animator>();
        PlayerMovement movement = player.AddComponent<PlayerMovement>();
        movement.coyoteSeconds = 0.1f;
        Set(movement, "godmodeLv", new Vector3(3, 3, 0));
        Set(movement, "GroundLayer", ground);
        Set(movement, "rayCastOffsetX", 0.4f);
        Set(movement, "rayCastOffsetY", 0.5f);
        Set(movement, "rayCastDistance", 0.1f);
        Set(movement, "playerMoveSpeed", 5f);
        Set(movement, "playerJumpForce", 20f);
        Set(movement, "enemyKbPower", 5f);
        Set(movement, "dashTime", 0.1f);
        Set(movement, "dashReload", 0.5f);
        Set(movement, "attackHitBoxRight", hitBoxRight);
        Set(movement, "attackHitBoxDown", hitBoxDown);
        Set(movement, "attackDuration", 0.2f);
        Set(movement, "playerAnimator", playerAnimator);
        Set(movement, "swordAnimator", swordAnimator);
        Set(movement, "swordSlash", swordSlash);

        // The enemy is the same size as the player and six units to its right, so its bottom also
        // sits on the ground top.
        GameObject enemy = Box(new GameObject("Enemy") { tag = "Enemy" }, new Vector3(6, 0, 0), new Vector2(1, 1), false);
        enemy.AddComponent<Rigidbody2D>();
        GameObject sprite = new GameObject("Enemy Sprite");
        sprite.transform.parent = enemy.transform;
        sprite.AddComponent<Animator>();
        EnemyScript enemyScript = enemy.AddComponent<EnemyScript>();
        enemyScript.Damage = 1;
        // If Type is an enum field, Set turns the int 1 into that enum's member whose value is 1.
        Set(enemyScript, "Type", 1);
        Set(enemyScript, "GroundLayer", ground);
        Set(enemyScript, "rayCastOffsetX", 0.5f);
        Set(enemyScript, "rayCastOffsetY", 0.5f);
        Set(enemyScript, "rayCastDistance", 0.2f);
        Set(enemyScript, "EnemySpeed", 2f);
        Set(enemyScript, "stunMS", 20f);
        // Program reads this value back with Get, which searches only non-public fields, so
        // EnemyHealth has to stay non-public.
        Set(enemyScript, "EnemyHealth", 3);

        PickUp("Coin", new Vector3(-3, 0, 0), PickUpScript.pickUpType.coin, 1);
        PickUp("Heart", new Vector3(3, 0, 0), PickUpScript.pickUpType.health, 2);

        GameObject manager = new GameObject("GameManager");
        Set(manager.AddComponent<GameManager>(), "coinText", manager.AddComponent<TextMeshProUGUI>());

        GameObject camera = new GameObject("Main Camera");
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Animator>();
        Set(camera.AddComponent<CameraFollow>(), "CameraSpeed", 5f);

        new GameObject("Damage Overlay").AddComponent<Animator>();
    }

    /// <summary>
    /// Sets a script's field by name, private [SerializeField] ones included, as a scene loader does.
    /// </summary>
    public static void Set(object script, string field, object value)
    {
        // Both public and non-public instance fields are searched; a name with no matching field
        // leaves info null, and the next line then throws.
        FieldInfo info = script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        info.SetValue(script, info.FieldType.IsEnum ? System.Enum.ToObject(info.FieldType, value) : value);
    }

    public static object Get(object script, string field)
    {
        return script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(script);
    }

    static GameObject Box(GameObject gameObject, Vector3 position, Vector2 size, bool isTrigger)
    {
        gameObject.transform.position = position;
        BoxCollider2D box = gameObject.AddComponent<BoxCollider2D>();
        box.size = size;
        box.isTrigger = isTrigger;
        return gameObject;
    }

    static GameObject HitBox(GameObject player, string name, Vector3 localPosition)
    {
        // localPosition is set after parenting, so the offset is measured from the player wherever
        // the player stands.
        GameObject hitBox = Box(new GameObject(name), Vector3.zero, new Vector2(0.8f, 0.8f), true);
        hitBox.transform.parent = player.transform;
        hitBox.transform.localPosition = localPosition;
        Set(hitBox.AddComponent<AttackScript>(), "knockingPower", 0.03f);
        // Find, the physics and the frame loop all skip inactive objects, so this hit box does
        // nothing until something activates it.
        hitBox.SetActive(false);
        return hitBox;
    }

    static void PickUp(string name, Vector3 position, PickUpScript.pickUpType type, int ammount)
    {
        // The collider is a 0.5 by 0.5 trigger, so touching it sends trigger messages and never
        // pushes a body out.
        PickUpScript pickUp = Box(new GameObject(name), position, new Vector2(0.5f, 0.5f), true).AddComponent<PickUpScript>();
        pickUp.pickupType = type;
        Set(pickUp, "ammount", ammount);
    }
}
