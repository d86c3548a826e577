/*
 * Replays the player's jump motion with no input of its own: Update only advances a jump started
 * by a call to the public Jump. After a jump, the first collision or trigger callback with x above
 * -6 freezes time and loads the Game scene asynchronously. HandleJump stops once timeScale is 0,
 * while the loading coroutine keeps stepping each frame.
 */
using System.Collections;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerScriptDemo : MonoBehaviour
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
  /// <summary>
  /// Jump sets this and it is cleared once the scene load starts, so only the first qualifying
  /// contact after a jump starts a load, even though the Stay callbacks fire repeatedly.
  /// </summary>
  private bool Jumped;
  private AsyncOperation LoadingAsyncOperation;
  private readonly float JumpMoveThreshold = 5f;
  private bool Ground = true;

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
    // JumpTime is -1 when grounded and holds the start time when airborne, so this step runs only
    // during a jump.
    if (Time.timeScale == 0f || this.JumpTime <= 0f)
      return;
    Vector3 point = this.JumpCurve.GetPoint((Time.time - this.JumpTime) / this.JumpDurationTemp);
    RaycastHit2D raycastHit2D = Physics2D.Linecast(point, this.lastpos, 256);
    // A landing needs a hit from layer mask 256 while the new point is below the last one.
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

  private void Update() => this.HandleJump();

  public void Jump()
  {
    // Same double-jump rule as the game player: one extra jump while airborne after the first.
    if (!this.Ground && this.JumpsCount != 1)
      return;
    this.Jumped = true;
    if (this.JumpCurve != null && this.JumpCurve.gameObject != null)
      UnityEngine.Object.Destroy(this.JumpCurve.gameObject);
    ++this.JumpsCount;
    this.lastpos = this.transform.position;
    this.JumpDurationTemp = this.JumpDuration;
    this.AudioSource.Play();
    this.JumpTime = Time.time;
    Vector3 position = this.transform.position;
    this.JumpCurve = new BezierCurve(new Vector3[4]
    {
      position,
      position + new Vector3(2f, 3f, 0.0f),
      position + new Vector3(4f, 3f, 0.0f),
      position + new Vector3(6f, -10f, 0.0f)
    });
    this.Animator.SetFloat("speed", 0.2f);
    this.Animator.Play("run", 0, 0.8f);
  }

  private void OnTriggerEnter2D(Collider2D col) => this.CollisionDetection(col.gameObject);

  private void OnPlayerLanded()
  {
    if (this.JumpCurve != null && this.JumpCurve.gameObject != null)
      UnityEngine.Object.Destroy(this.JumpCurve.gameObject);
    this.JumpsCount = 0;
    // Grounded marker read by HandleJump and OnCollisionEnter2D.
    this.JumpTime = -1f;
    this.Animator.SetFloat("speed", this.Speed);
    this.Animator.Play("run");
    this.Ground = true;
    this.lastpos = new Vector3(0.0f, -10f, 0.0f);
  }

  private void OnCollisionEnter2D(Collision2D col)
  {
    if (this.JumpTime == -1f)
      this.OnPlayerLanded();
    this.CollisionDetection(col.gameObject);
  }

  private void OnCollisionExit2D(Collision2D col)
  {
    // There is no contact counting here, so leaving any one collider marks the player airborne
    // even if it still touches another.
    this.Ground = false;
    this.CollisionDetection(col.gameObject);
  }

  private void OnCollisionStay2D(Collision2D col) => this.CollisionDetection(col.gameObject);

  private void OnTriggerStay2D(Collider2D col) => this.CollisionDetection(col.gameObject);

  private void CollisionDetection(GameObject gameObject)
  {
    // No reaction before the first jump or while x is at or below -6.
    if (!this.Jumped || this.transform.position.x <= -6f)
      return;
    // Freezes motion, since HandleJump stops while timeScale is 0, before the load begins.
    Time.timeScale = 0.0f;
    Thread.Sleep(3);
    this.StartCoroutine(this.LoadYourAsyncScene());
    this.Jumped = false;
    this.GetComponent<Animator>().enabled = false;
  }

  private IEnumerator LoadYourAsyncScene()
  {
    // Yielding null resumes each frame regardless of timeScale, so the wait continues while time
    // is frozen. Under LoadSceneAsync's default single mode, the loaded scene replaces the current
    // one.
    this.LoadingAsyncOperation = SceneManager.LoadSceneAsync("Game");
    while (!this.LoadingAsyncOperation.isDone)
      yield return null;
  }
}
