/*
 * Destroys this object once its x plus End falls over 20 units behind the camera.
 */
using UnityEngine;

public class OScript : MonoBehaviour
{
    public float End;
    void FixedUpdate()
    {
        if (transform.position.x + End < Camera.main.transform.position.x - 20)
            Destroy(gameObject);
    }
}
