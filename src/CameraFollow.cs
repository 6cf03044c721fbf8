/*
 * Each frame, moves the camera smoothly toward the object named Player while keeping its own z and
 * never aiming below y -0.5.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class CameraFollow : MonoBehaviour
{
    private GameObject Player;

    [SerializeField] private float CameraSpeed;


    void Start()
    {
        Player = GameObject.Find("Player");
    }

  
    void Update()
    {
        float targetY = Player.transform.position.y;
        Debug.Log("TargetY before change "+targetY);
        if (targetY <= -0.5f)
        {
            targetY = -0.5f;
        }
        Debug.Log("TargetY after change " + targetY);

        Vector3 target = new Vector3(Player.transform.position.x, targetY, transform.position.z);
        // Lerping by deltaTime × CameraSpeed closes a fraction of the gap each frame: speed 5 at
        // 60 fps covers about 8% of the remaining distance.
        transform.position = Vector3.Lerp(transform.position, target, Time.deltaTime * CameraSpeed);
    }
}
