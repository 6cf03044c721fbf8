/*
 * Holds the coin total that pickups add to and shows it in a text label every frame.
 */
using TMPro;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public int coinAmmount;

   
    [SerializeField] private TextMeshProUGUI coinText;



    private void Update()
    {
        coinText.text = coinAmmount.ToString();
    }

}
