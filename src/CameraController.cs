/*
 * After each frame's movement, moves the camera to the player's x position while keeping its own y
 * and z, and does nothing once the player is gone.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public GameObject player;

    void LateUpdate()
    {
        if (player == null)
        {
            return;
        }

        Vector3 position = transform.position;
        position.x = player.transform.position.x;
        transform.position = position;
    }
}
