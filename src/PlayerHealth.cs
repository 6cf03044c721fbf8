using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerHealth : MonoBehaviour
{
    public int maxHealth;

    [SerializeField] private Slider healthCounter;

    PlayerMovement s_PlayerMovement;

    Animator camAnim;
    Animator overlayAnim;

    void Start()
    {
        camAnim = GameObject.Find("Main Camera").GetComponent<Animator>();
        overlayAnim = GameObject.Find("Damage Overlay").GetComponent<Animator>();
        s_PlayerMovement = gameObject.GetComponent<PlayerMovement>();
    }



    /// <summary>
    /// Health is stored only in the slider value, so the slider's min and max clamp it.
    /// </summary>
    public void loseHealth(int healthLost)
    {
        camAnim.SetTrigger("CamShake");
        overlayAnim.SetTrigger("Ouch");
        healthCounter.value = healthCounter.value - healthLost;
        Debug.Log(healthCounter.value);
        // At zero or below, health resets to maxHealth and the player is moved to the world
        // origin, which serves as the respawn.
        if(healthCounter.value <= 0){
            healthCounter.value = maxHealth;
            transform.position = Vector3.zero;
        }
    }


    public void getHealth(int healthGained)
    {
        // Healing beyond the slider's max is clamped by the slider.
        healthCounter.value += healthGained;
    }
}
