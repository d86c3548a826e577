/*
 * Destroys this object once it is over 20 units left of the main camera.
 */
using UnityEngine;

public class CScript : MonoBehaviour
{
    private void FixedUpdate()
    {
        if (this.transform.position.x < Camera.main.transform.position.x - 20)
        {
            Object.Destroy(this.gameObject);
        }
    }
}
