using UnityEngine;

public class ActivatorScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// Trigger and solid contacts are handled alike, and both only look at objects nested under a
    /// parent.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col) 
    {
        if (col.gameObject.transform.parent != null)
        {
      }
    }
    private void OnCollisionEnter2D(Collision2D col)
    {
        if(col.gameObject.transform.parent != null) 
        { 
        }
    }
}
