/*
 * Moves a runner along a Bezier jump arc started by a tap or the space key, and calls the engine's
 * GameOver on hazard tags or when height leaves a set band. Update runs the bounds check, the jump
 * step, input handling and then the camera follow each frame. JumpTime holds the jump start while
 * airborne and -1 once landed, and the collision callbacks read it. OnPlayerLanded restores that
 * grounded state.
 */
using UnityEngine;

public class PlayerScript : MonoBehaviour
{
  private float Speed;
  private float JumpDuration;
  private float JumpDurationTemp;
  private Vector2 TouchPosition;
  private Animator Animator;
  private bool TouchDown;
  private BezierCurve JumpCurve;
  private float JumpTime;
  private AudioSource AudioSource;
  private EngineScript Engine;
  private Vector3 lastpos;
  private int JumpsCount;
  private readonly float JumpMoveThreshold = 25f;
  private bool Ground = true;
  private int Contacts;

  private void Start()
  {
    this.Engine = GameObject.Find("Engine").GetComponent<EngineScript>();
    this.AudioSource = this.gameObject.GetComponent<AudioSource>();
    this.JumpDuration = 1.5f / this.Speed;
    this.Animator = this.transform.GetComponent<Animator>();
    this.Reset();
  }

  public void IncreaseSpeed(float val)
  {
    this.Speed += val;
    // Jump duration shrinks as speed grows: Speed 1.5 gives 1.0 second, and Speed 3 gives 0.5
    // second.
    this.JumpDuration = 1.5f / this.Speed;
    this.Animator.SetFloat("speed", this.Speed);
  }

  public void Reset()
  {
    this.Speed = 1f;
    this.Animator.SetFloat("speed", this.Speed);
    this.JumpDuration = 1.5f / this.Speed;
    this.JumpTime = 0.0f;
    this.TouchDown = false;
    this.OnPlayerLanded();
  }

  private void HandleJump()
  {
    if (Time.timeScale == 0f)
      return;
    if (this.JumpTime > 0f)
    {
      Vector3 point = this.JumpCurve.GetPoint((Time.time - this.JumpTime) / this.JumpDurationTemp);
      // Tests the segment from the new point back to the previous position against layer mask 256.
      // Only a hit while descending counts as a landing, so rising through a platform does not
      // stop the jump.
      RaycastHit2D raycastHit2D = Physics2D.Linecast(point, this.lastpos, 256);
      if (raycastHit2D.collider != null && point.y < this.lastpos.y)
      {
        this.transform.position = new Vector3(this.transform.position.x, raycastHit2D.collider.gameObject.transform.position.y + 0.2f, this.transform.position.z);
        this.OnPlayerLanded();
      }
      else
      {
        this.lastpos = this.transform.position;
        this.transform.position = point;
      }
    }
  }

  private void Update()
  {
    if (Time.timeScale == 0f)
      return;
    // Falling below 0.45 or reaching 10.2 in height ends the game, whether or not a jump is
    // running.
    if (this.transform.position.y < 0.45f || this.transform.position.y >= 10.2f)
      this.Engine.GameOver();
    this.HandleJump();
    if (Input.touchCount > 0)
    {
      for (int index = 0; index < Input.touchCount; ++index)
      {
        // A tap is a touch that begins and ends without moving more than JumpMoveThreshold (25)
        // pixels from where it began; moving farther cancels it.
        if (Input.GetTouch(index).phase == TouchPhase.Began)
        {
          this.TouchPosition = Input.GetTouch(index).position;
          this.TouchDown = true;
        }
        if (Input.GetTouch(index).phase == TouchPhase.Moved && (Input.GetTouch(index).position - this.TouchPosition).magnitude > this.JumpMoveThreshold)
          this.TouchDown = false;
        if (Input.GetTouch(index).phase == TouchPhase.Ended && this.TouchDown)
        {
          this.TouchDown = false;
          this.Jump();
        }
      }
    }
    Camera.main.transform.position = new Vector3(this.transform.position.x + 5f, Camera.main.transform.position.y, Camera.main.transform.position.z);
    if (!Input.GetKeyDown("space"))
      return;
    this.Jump();
  }

  public void Jump()
  {
    // When airborne, a jump is allowed only if exactly one has been made. From the ground
    // JumpsCount goes from 0 to 1, a mid-air jump takes it to 2, and a third is refused until
    // landing resets it to 0.
    if (!this.Ground && this.JumpsCount != 1)
      return;
    if (this.JumpCurve != null && this.JumpCurve.gameObject != null)
      UnityEngine.Object.Destroy(this.JumpCurve.gameObject);
    ++this.JumpsCount;
    this.lastpos = this.transform.position;
    this.JumpDurationTemp = this.JumpDuration;
    this.AudioSource.Play();
    this.JumpTime = Time.time;
    Vector3 position = this.transform.position;
    // The arc ends 6 right and 10 below the start, and both inner control points sit 3 above it.
    this.JumpCurve = new BezierCurve(new Vector3[4]
    {
      position,
      position + new Vector3(2f, 3f, 0.0f),
      position + new Vector3(4f, 3f, 0.0f),
      position + new Vector3(6f, -10f, 0.0f)
    });
    // Plays the run clip slowed to 0.2 from 80% through, until OnPlayerLanded restores the normal
    // speed.
    this.Animator.SetFloat("speed", 0.2f);
    this.Animator.Play("run", 0, 0.8f);
  }

  private void OnTriggerEnter2D(Collider2D col) => this.CollisionDetection(col.gameObject);

  private void OnPlayerLanded()
  {
    if (this.JumpCurve != null && this.JumpCurve.gameObject != null)
      UnityEngine.Object.Destroy(this.JumpCurve.gameObject);
    this.JumpsCount = 0;
    // -1 marks the player as grounded: HandleJump skips its work and OnCollisionEnter2D treats a
    // new contact as a landing.
    this.JumpTime = -1f;
    this.Animator.SetFloat("speed", this.Speed);
    this.Animator.Play("run");
    this.Ground = true;
    this.lastpos = new Vector3(0.0f, -10f, 0.0f);
  }

  private void OnCollisionEnter2D(Collision2D col)
  {
    ++this.Contacts;
    // Contacts made mid-jump do not land the player; only the linecast in HandleJump or Reset ends
    // an arc.
    if (this.JumpTime == -1f)
      this.OnPlayerLanded();
    this.CollisionDetection(col.gameObject);
  }

  private void OnCollisionExit2D(Collision2D col)
  {
    // Leaving the last collider touched counts as airborne, which limits further jumps to one.
    if (--this.Contacts == 0)
      this.Ground = false;
    this.CollisionDetection(col.gameObject);
  }

  private void OnCollisionStay2D(Collision2D col) => this.CollisionDetection(col.gameObject);

  private void OnTriggerStay2D(Collider2D col) => this.CollisionDetection(col.gameObject);

  private void CollisionDetection(GameObject gameObject)
  {
    // Only objects tagged Finish or Blade end the game, and not while time is paused.
    if (Time.timeScale == 0f || gameObject.tag != "Finish" && gameObject.tag != "Blade")
      return;
    this.Engine.GameOver();
  }
}
