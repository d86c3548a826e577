using UnityEngine;

public class DestroyerScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    private void OnCollisionEnter2D(Collision2D col)
    {
        print("OnCollisionEnter2Daaaaaaaaaaa");
    }
    /// <summary>
    /// Anything not tagged C must have a parent, and the parent goes with all its children.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "C")
        {
            Object.Destroy(col.gameObject);
        }
        else 
        {
            Object.Destroy(col.gameObject.transform.parent.gameObject);
        }
    }
}
