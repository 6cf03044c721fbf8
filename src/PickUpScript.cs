/*
 * A trigger pickup touched by an object tagged Player adds its amount either to GameManager's coin
 * total or to PlayerHealth's slider. It then spawns a copy 3 units left and 3 up and destroys
 * itself.
 */
using UnityEngine;

public class PickUpScript : MonoBehaviour
{

    private GameManager gameManager;
    private PlayerHealth playerHealth;

    [SerializeField] private int ammount;

    public enum pickUpType { coin , health};

    public pickUpType pickupType;
    


    void Start()
    {
        gameManager = FindAnyObjectByType<GameManager>();
        playerHealth = FindAnyObjectByType<PlayerHealth>();
    }

  
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player")) {
            handlePickUp();
            // The copy is made before Destroy, so collecting moves the pickup instead of removing
            // it, and the copy keeps its type and amount.
            Instantiate(this.gameObject, new Vector2(transform.position.x - 3, transform.position.y + 3), Quaternion.identity);
            Destroy(gameObject);
        }

    }

    private void handlePickUp()
    {
        switch (pickupType)
        {
            case pickUpType.coin:
                gameManager.coinAmmount += ammount;
                break;
            case pickUpType.health:
                playerHealth.getHealth(ammount);
                break;
            default:
                Debug.LogError("Unknown PickUp");
                break;
        }
    }
}
