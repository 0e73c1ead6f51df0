/*
 * Runs a companion that trails one unit behind the player and copies jumps and slides when it
 * enters trigger zones tagged FriendJump or FriendSlide. Each physics step it checks for ground,
 * eases toward the player horizontally while its rigidbody handles height, and leaves fading
 * sprite copies while airborne. Below y -30 it stops following and clears player.friendActivated.
 * SetPlayer must be called before the first update, since nearly every step reads the player.
 */
using UnityEngine;

public class Friend : MonoBehaviour {

    public Transform groundPos;
    [HideInInspector]
    public Animator anim;

    private PlayerControl player;
    private bool followPlayer = true;
    private float groundCheckRadius = 0.2f;
    [HideInInspector]
    public bool isGrounded;

    private bool isSliding;
    private float slideStart;

    /// <summary>
    /// One slot is enough, since the ground check only needs to know whether any collider overlaps.
    /// </summary>
    private Collider2D[] tmpCollider = new Collider2D[1];

    /// <summary>
    /// Zero means no airborne timer is running.
    /// </summary>
    private double lastNotGroundedTime;

    private Rigidbody2D rigidBody;

    private bool jumped;


    private float trailTime = 0.01f;
    public GameObject fader;
    private float timeCounter;

    private SpriteRenderer spriteR;

    // Use this for initialization
    void Start () {
        anim = GetComponent<Animator>();
        rigidBody = GetComponent<Rigidbody2D>();
        spriteR = GetComponent<SpriteRenderer>();
    }


    public void SetPlayer(PlayerControl pc)
    {
        player = pc;
    }

    void OnEnable()
    {
        // Cleared on every enable so a companion brought back after falling does not keep old air
        // time or jump state, and it follows the player again.
        lastNotGroundedTime = 0;
        jumped = false;
        followPlayer = true;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("FriendJump"))
        {
            Jump();
            return;
        }
        if (other.CompareTag("FriendSlide"))
        {
            Slide();
            return;
        }
    }

    public void Jump()
    {
        jumped = true;
        if (isSliding)
        {
            anim.SetBool("Slide", false);
        }

        // reset vertical velocity first
        Vector2 tmpVelocity = rigidBody.velocity;
        // Zeroing vertical velocity first gives the same jump whether the companion was rising or
        // falling.
        tmpVelocity.y = 0;
        rigidBody.velocity = tmpVelocity;

        // The extra lift shrinks as speed grows: with MaxSpeed 8 and CurrentSpeed 5 it adds 8 / 5
        // * 5 = 8, and at full speed it adds 5.
        rigidBody.AddForce(new Vector2(0, player.jumpForce + (GameManager.Game.MaxSpeed / GameManager.Game.CurrentSpeed) * 5));
    }

    public void Slide()
    {
        // The guard stops a second zone from restarting the slide timer.
        if (!isSliding && gameObject.activeInHierarchy)
        {
            slideStart = GameManager.Game.InProgressScore;
            anim.SetBool("Slide", true);
            isSliding = true;
        }
    }

    // Update is called once per frame
    void Update () {
        if (GameManager.Game.IsPaused || GameManager.Game.IsGameOver)
        {
            return;
        }
        // update slide animation
        if (isSliding && GameManager.Game.InProgressScore >= slideStart + player.slideDistance)
        {
            isSliding = false;
            anim.SetBool("Slide", false);
        }
    }

    void FixedUpdate()
    {
        if (GameManager.Game.IsPaused || GameManager.Game.IsGameOver)
        {
            return;
        }

        if (followPlayer)
        {
            // check for friend contact with the ground
            isGrounded = Physics2D.OverlapCircleNonAlloc(groundPos.position, groundCheckRadius, tmpCollider, player.groundMask) > 0;

            // object is not grounded first time
            if (!isGrounded && lastNotGroundedTime == 0)
            {
                lastNotGroundedTime = Time.time;
            }

            // if friend is grounded again or grace time expired
            if(isGrounded || (lastNotGroundedTime != 0 && (lastNotGroundedTime + 0.1f) <= Time.time))
            {
                lastNotGroundedTime = 0;
                anim.SetBool("IsGrounded", isGrounded);
            }

            Vector3 playerPos = player.transform.position;
            playerPos.x = playerPos.x - 1;
            playerPos.y = transform.position.y;
            // After a jump, the horizontal catch-up at 4 units per second stops until the
            // companion lands again.
            if (!jumped)
            {
                transform.position = Vector3.MoveTowards(transform.position, playerPos, 4 * Time.deltaTime);
            }
            rigidBody.AddForce(-player.gravity * 0.8f * Vector2.up);

            if (transform.position.y < -30)
            {
                followPlayer = false;
                player.friendActivated = false;
            }

            if (isGrounded)
            {
                jumped = false;
                anim.SetFloat("ySpeed", 0);
            }
            else
            {
                timeCounter += Time.deltaTime;

                // In FixedUpdate deltaTime is the fixed step, so any step of 0.01 s or more spawns
                // one trail copy per step, placed one unit further along z.
                if (timeCounter >= trailTime)
                {
                    timeCounter = 0;
                    GameObject trail = Instantiate(fader, new Vector3(transform.position.x, transform.position.y, transform.position.z + 1), transform.rotation);
                    SpriteRenderer trailSprite = trail.GetComponent<SpriteRenderer>();
                    trailSprite.sprite = spriteR.sprite;
                    trail.GetComponent<FaderScriptLevels>().CallSelfDestruction();
                }
                anim.SetFloat("ySpeed", rigidBody.velocity.y);
            }
            anim.SetFloat("RunSpeed", GameManager.Game.CurrentSpeed / GameManager.Game.MaxSpeed);
        }
    }
}
