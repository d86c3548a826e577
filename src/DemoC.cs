/*
 * Runs a timed demo from seconds since Start: the object bobs for four seconds, a touch prompt
 * appears, then two scripted jumps follow, each with a hand click animation; flags make each jump
 * fire once.
 */
using UnityEngine;
using TMPro;

public class DemoC : MonoBehaviour
{
    private float _StartTime;


     private float speed = 1;
     private float height = 1;


    private bool Jump = false;
    private bool Jump2 = false;
    /// <summary>
    /// Hides UnityEngine.Time inside this class, which is why Start and this getter spell the type
    /// out in full.
    /// </summary>
    float Time
    {
        get { return UnityEngine.Time.time - _StartTime; }
    }
    GameObject hand;
    GameObject Text;
    GameObject Player;
    bool start = false;
    // Start is called before the first frame update
    void Start()
    {

        // A time scale of 1 keeps Time.time advancing normally, which the whole timeline depends
        // on.
        UnityEngine.Time.timeScale = 1;
        _StartTime = UnityEngine.Time.time;
        Text = GameObject.Find("Text");
        Player =  GameObject.Find("female");
        hand =  GameObject.Find("hand");
    }

    // Update is called once per frame
    void Update()
    {
        if(Time  < 4)
        {
            var pos = this.transform.position;
            var Y = Mathf.Sin(Time * speed);
            // With speed and height at 1, y swings between 5 and 7.
            transform.position = new Vector3 (pos.x, Y + 6, pos.z) * height;
        
        }else if(Time > 4 && Time< 6) {
            Text.GetComponentInChildren<TextMeshProUGUI>().text = "Touch to Jump";
        }
        
    
       else if(Time > 6 && !Jump)
       {
            Jump = true;
            Player.GetComponent<Animator>().enabled = true;
            hand.GetComponent<Animator>().Play("handclick");
            Player.GetComponent<PlayerScriptDemo>().Jump();
        
        } else if (!Jump2 && Jump && Player.transform.position.x > -6)
        {
                hand.GetComponent<Animator>().Play("handclick");
                Player.GetComponent<PlayerScriptDemo>().Jump();
                Jump2 = true;

        }
        else if (!start && Time > 10)
        {
            start = true;
        }

    }

}
