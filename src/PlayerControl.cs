/*
 * Runs the runner character. Start caches the Animator, Rigidbody2D and SpriteRenderer and hides
 * the object, so Restart relies on Start having run first. Restart resets position and state and
 * can start the intro, during which FixedUpdate moves the player until it lands. After that,
 * Update reads vertical input and sends jump or slide requests to GameManager. FixedUpdate applies
 * custom gravity and pulls the player toward a point 3 units left of the camera. Trigger contacts
 * are handled by tag, and death either ends the run through GameManager or hands control to the
 * friend when one was collected and not yet used.
 */
using UnityEngine;
using System.Collections;

public class PlayerControl : MonoBehaviour
{
    /// <summary>
    /// Receives this player in Start and replaces it once when the player dies with friendActivated
    /// set and useFriend still false.
    /// </summary>
    public Friend friend;
    /// <summary>
    /// While true, Death, Obstacle and Enemy triggers are ignored and the wall check no longer
    /// stops the camera catch-up.
    /// </summary>
    public bool isInvincible;

    /// <summary>
    /// Applied as a downward force on every physics step, and at one fiftieth of its strength
    /// during the intro.
    /// </summary>
    public float gravity = 50f;
    /// <summary>
    /// Base jump force; Jump adds MaxSpeed / CurrentSpeed * 15 to it.
    /// </summary>
    public float jumpForce = 600f;
    /// <summary>
    /// Measured in InProgressScore units rather than world units.
    /// </summary>
    public float slideDistance = 6f;
    private float groundCheckRadius = 0.2f;

    public LayerMask groundMask;
    public Transform groundPos;
    public Transform wallHitPos;
    public Transform deathParticles;

    private bool isGrounded;
    [HideInInspector] public bool isDead = false;
    private Vector3 startPos;

    private Animator anim;
    /// <summary>
    /// Jump requires more than 0.2 s since this time.
    /// </summary>
    private double lastJumpTime;
    private bool isSliding;
    private float slideStart;
    /// <summary>
    /// Zero means no airborne start has been recorded; it delays reporting IsGrounded false to the
    /// animator.
    /// </summary>
    private double lastNotGroundedTime;
    /// <summary>
    /// Picks the "Die" sound over "Fall" in OnPlayerDeath.
    /// </summary>
    private bool killed;
    private bool inIntro;
    private bool introStart = false;
    /// <summary>
    /// One-slot buffer shared by both overlap checks; only the hit count is read, never the stored
    /// collider.
    /// </summary>
    private Collider2D[] tmpCollider = new Collider2D[1];
    private bool resetJump = false;
    private Rigidbody2D rigidBody;
    /// <summary>
    /// Set by a OneUp pickup; useFriend marks that the friend has already taken over.
    /// </summary>
    [HideInInspector] public bool friendActivated = false;
    [HideInInspector] public bool useFriend = false;

    /// <summary>
    /// Saved so Restart can undo the controller swap made in TakeOverFriendControl.
    /// </summary>
    private RuntimeAnimatorController playerAnim;

    // Trail controlls
    public GameObject fader;
    /// <summary>
    /// In FixedUpdate, deltaTime is the fixed step, so any step of 0.01 s or more spawns a ghost on
    /// every airborne physics step.
    /// </summary>
    private float trailTime = 0.01f;
    private float timeCounter;
    private SpriteRenderer spriteR;

    // Use this for initialization
    void Start()
    {
        isGrounded = false;
        anim = GetComponent<Animator>();
        playerAnim = anim.runtimeAnimatorController;
        rigidBody = GetComponent<Rigidbody2D>();
        spriteR = GetComponent<SpriteRenderer>();

        friend.SetPlayer(this);

        // The player stays hidden until Restart activates it.
        gameObject.SetActive(false);
    }

    // Restart the player
    public void Restart(Vector3 playerStartPosition, bool fastRestart, bool continueGame)
    {
        killed = false;

        gameObject.SetActive(false);
        startPos = playerStartPosition;
        transform.position = startPos;
        transform.rotation = Quaternion.identity;
        // Example: camera at x 20 and start at x 10; since 10 < 17, the player is moved to x 17
        // and keeps its y and z.
        if (continueGame)
        {
            if (transform.position.x < Camera.main.transform.position.x - 3)
            {
                Vector3 tmpPosition = Camera.main.transform.position;
                tmpPosition.x -= 3f;
                tmpPosition.y = transform.position.y;
                tmpPosition.z = transform.position.z;
                transform.position = tmpPosition;
            }
        }
        isGrounded = false;
        lastJumpTime = 0f;
        isSliding = false;
        isDead = false;
        inIntro = false;
        introStart = false;
        resetJump = false;
        gameObject.SetActive(true);

        // A new game restores the saved controller and removes the friend; continuing keeps both.
        if (!continueGame)
        {
            anim.runtimeAnimatorController = playerAnim;

            friendActivated = false;
            useFriend = false;
            friend.gameObject.SetActive(false);
        }

        // Triggers are not reset by ResetParameters, so Reset is fired explicitly below.
        ResetParameters(anim);
        if (fastRestart || continueGame)
        {
            anim.SetFloat("ySpeed", -1f);
        }
        else
        {
            anim.SetFloat("ySpeed", 0f);
            anim.SetBool("Intro", true);
            anim.SetTrigger("Reset");
        }

        if (continueGame)
        {
            ActivateInvincibility();
        }
    }

    /// <summary>
    /// inIntro stops Update and the normal physics path; after 1.5 s, IntroStart lets FixedUpdate
    /// begin the descent.
    /// </summary>
    public void StartPlayerIntro()
    {
        inIntro = true;
        Invoke("IntroStart", 1.5f);
    }

    void IntroStart()
    {
        introStart = true;
        anim.SetTrigger("PlayIntro");
    }

    /// <summary>
    /// Restores every int, float and bool parameter to its default value; trigger parameters are
    /// left as they are.
    /// </summary>
    private void ResetParameters(Animator animator)
    {
        foreach (var p in animator.parameters)
        {
            switch (p.type)
            {
                case AnimatorControllerParameterType.Int:
                    animator.SetInteger(p.name, p.defaultInt);
                    break;
                case AnimatorControllerParameterType.Float:
                    animator.SetFloat(p.name, p.defaultFloat);
                    break;
                case AnimatorControllerParameterType.Bool:
                    animator.SetBool(p.name, p.defaultBool);
                    break;
            }
        }
    }

    void OnBecameInvisible()
    {
        // Leaving camera view only kills when offScreenDeath is on; StopInvincibility turns it
        // back on.
        if (GameManager.Game.IsPaused || GameManager.Game.IsGameOver || isDead)
            return;
        
        if(GameManager.Game.offScreenDeath)
        {
            OnPlayerDeath();
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (isDead)
            return;

        // In the else-if chain only the first matching tag acts.
        if (other.CompareTag("Death") && !isInvincible)
        {
            KillPlayer();
        }
        else if (other.gameObject.CompareTag("Pickup"))
        {
            GameManager.Game.PickedUp(other.gameObject);
        }
        else if (other.gameObject.CompareTag("OneUp"))
        {
            // The OneUp component sits on the trigger's parent.
            other.gameObject.transform.parent.GetComponent<OneUp>().ActivateOneUp();
            friendActivated = true;
        }
        else if (other.gameObject.CompareTag("Glass"))
        {
            other.GetComponent<GlassAnim>().BreakGlass();
        }
        else if (other.gameObject.CompareTag("Obstacle") && !isInvincible)
        {
            GameManager.Game.PlayerJumped = false;
            GameManager.Game.HitObstacle(other.gameObject.transform);
        }
        else if (other.gameObject.CompareTag("Enemy") && !isInvincible)
        {
            KillPlayer();
            Enemy e = other.gameObject.GetComponent<Enemy>();
            // The Enemy component is looked for on the collider's object, then two parents up.
            if (e == null)
			{
				e = other.transform.parent.parent.GetComponent<Enemy>();
			}
			e.EnemyDone();
        }
        else if (other.gameObject.CompareTag("MoonIntro"))
        {
            GameManager.Game.MoonLevelPhase(true);
        }
        else if (other.gameObject.CompareTag("MoonOutro"))
        {
            GameManager.Game.MoonLevelPhase(false);
        }
    }

    void KillPlayer()
    {
        Transform particles = Instantiate(deathParticles, transform.position, transform.rotation);
        // The particle object is removed 2 s after it spawns.
        Destroy(particles.gameObject, 2f);
        killed = true;
        OnPlayerDeath();
    }

    public bool Jump()
    {
        if (isGrounded && Time.time > lastJumpTime + 0.2f)
        {
            if(isSliding)
            {
                anim.SetBool("Slide", false);
            }
            // Vertical velocity is cleared first so the jump height does not depend on a current
            // fall.
            Vector2 v = rigidBody.velocity;
            v.y = 0;
            rigidBody.velocity = v;
            // Example: jumpForce 600, MaxSpeed 20, CurrentSpeed 10 gives 600 + 2 * 15 = 630; at
            // full speed it gives 615.
            rigidBody.AddForce(new Vector2(0f, jumpForce + GameManager.Game.MaxSpeed / GameManager.Game.CurrentSpeed * 15f));
            lastJumpTime = Time.time;
            SoundManager.PlayPlayerSfx("Jump", false);
            return true;
        }
        return false;
    }

    public void Slide()
    {
        if (!isDead && !isSliding)
        {
            // Stores the score at the start; Update ends the slide once the score reaches
            // slideStart + slideDistance.
            slideStart = GameManager.Game.InProgressScore;
            anim.SetBool("Slide", true);
            SoundManager.PlayPlayerSfx("Slide", true);
            isSliding = true;
            // A collected but unused friend copies the slide 0.1 s later.
            if (friendActivated && !useFriend)
            {
                friend.Invoke("Slide", 0.1f);
            }
        }
    }

    public void OnPlayerDeath()
    {
        // isDead guards against dying twice, but in the friend branch isDead stays false, so the
        // run goes on.
        if (!isDead)
        {
            if (isSliding)
            {
                anim.SetBool("Slide", false);
                isSliding = false;
            }
            anim.SetFloat("ySpeed", 0f);
            GameManager.Game.PlayerHitObstacle = false;
            anim.SetTrigger("Die");
            if(killed)
            {
                SoundManager.PlayPlayerSfx("Die", false);
                
            }
            else
            {
                SoundManager.PlayPlayerSfx("Fall", false);
            }

            if (!useFriend && friendActivated)
            {
                // Resetting killed makes the next death sound correct. Restarting the coroutine
                // means a second death during the wait starts the handover again. Once useFriend
                // is true, the next death ends the run.
                killed = false;
                StopCoroutine("TakeOverFriendControl");
                StartCoroutine("TakeOverFriendControl");
            }
            else
            {
                isDead = true;
                GameManager.Game.OnPlayerDeath();
            }
        }
    }

    /// <summary>
    /// Waits one frame at a time until the friend lands. It then moves the player to the friend,
    /// hides the friend, takes over its animator controller and grants invincibility.
    /// </summary>
    public IEnumerator TakeOverFriendControl()
    {
        while (!friend.isGrounded)
            yield return null;

        useFriend = true;
        transform.position = friend.transform.position;
        friend.gameObject.SetActive(false);
        anim.runtimeAnimatorController = friend.anim.runtimeAnimatorController;
        anim.SetBool("IsGrounded", true);

        ActivateInvincibility();
    }

    public void ActivateInvincibility()
    {
        isInvincible = true;
        PlayerBlink(true);
        // A new call restarts the 2 s window instead of stacking.
        CancelInvoke("StopInvincibility");
        Invoke("StopInvincibility", 2f);
    }

    void StopInvincibility()
    {
        isInvincible = false;
        PlayerBlink(false);
        GameManager.Game.EnableOffScreenDeath();
    }

    void CheckForInput()
    {
        // The raw axis is cast to int, which cuts toward zero, so 1 jumps, -1 slides, and a
        // partial value such as 0.7 does nothing.
        int input = (int)Input.GetAxisRaw("Vertical");

        if (input > 0)
            GameManager.Game.Jump();
        else if (input < 0)
            GameManager.Game.Slide();
    }
    // Update is called once per frame
    void Update()
    {
        if (GameManager.Game.IsPaused || GameManager.Game.IsGameOver || isDead || inIntro)
            return;

        CheckForInput();

        // Example: a slide started at score 100 with slideDistance 6 ends at 106.
        if (isSliding && GameManager.Game.InProgressScore >= slideStart + slideDistance)
        {
            isSliding = false;
			anim.SetBool("Slide", false);
        }
    }

    void FixedUpdate()
    {
        if (inIntro)
        {
            if (introStart)
            {
                // With the default gravity of 50 this force is 1. Position is also moved toward
                // (start.x + 5, start.y - 1) at 2 units per second.
                rigidBody.AddForce(-gravity / 50f * Vector2.up);
                Vector3 fixedPoint = startPos;
                fixedPoint.x = startPos.x + 5;
                fixedPoint.y = startPos.y - 1;
                transform.position = Vector3.MoveTowards(transform.position, fixedPoint, 2f * Time.deltaTime);

                isGrounded = Physics2D.OverlapCircleNonAlloc(groundPos.position, groundCheckRadius, tmpCollider, groundMask) > 0;
                // Landing ends the intro and clears IsGameOver, which lets Update and the normal
                // physics path run.
                if (isGrounded)
                {
                    inIntro = false;
                    introStart = false;
                    GameManager.Game.IsGameOver = false;
                    anim.SetBool("Intro", false);
                }
            }
            return;
        }

        if (isDead)
        {
            // A dead player keeps falling under full gravity and is hidden below y -100.
            rigidBody.AddForce(-gravity * Vector2.up);
            if (transform.position.y < -100f)
            {
                gameObject.SetActive(false);
            }
        }

        if (GameManager.Game.IsPaused || GameManager.Game.IsGameOver || isDead)
            return;


        // Falling below y -30 counts as being killed, not as an off-screen fall.
        if (transform.position.y < -30f)
        {
            KillPlayer();
        }

        isGrounded = Physics2D.OverlapCircleNonAlloc(groundPos.position, groundCheckRadius, tmpCollider, groundMask) > 0;
        bool hitWall = false;

        if (!isSliding)
        {
            // The wall probe is a third of the ground radius (about 0.067). Touching a wall while
            // not sliding skips the catch-up below unless invincible.
            bool isWalled = Physics2D.OverlapCircleNonAlloc(wallHitPos.position, groundCheckRadius / 3, tmpCollider, groundMask) > 0;
            if (isWalled)
            {
                hitWall = true;
            }
        }

        rigidBody.AddForce(-gravity * Vector2.up);
        // Pulls x toward 3 units left of the camera at 8 units per second while keeping y and z;
        // this is skipped when a wall was touched and not invincible.
        if (isInvincible || !hitWall)
        {
            Vector3 tmpPosition = Camera.main.transform.position;
            tmpPosition.x -= 3f;
            tmpPosition.y = transform.position.y;
            tmpPosition.z = transform.position.z;

            transform.position = Vector3.MoveTowards(transform.position, tmpPosition, 8f * Time.deltaTime);
        }


        if(!isGrounded)
        {
            if (lastNotGroundedTime == 0)
                lastNotGroundedTime = Time.time;
        }

        // Example: leaving the ground at t = 5.00 reports false only from t = 5.10. Landing before
        // then clears the timer, so the animator never sees false.
        if (isGrounded || (lastNotGroundedTime != 0 && lastNotGroundedTime + 0.1f <= Time.time))
        {
            lastNotGroundedTime = 0f;
            anim.SetBool("IsGrounded", isGrounded);
        }

        if(isGrounded)
        {
            anim.SetFloat("ySpeed", 0f);
            // resetJump was set on an airborne step while PlayerJumped was true, so PlayerJumped
            // is cleared on the first grounded step after it.
            if(resetJump)
            {
                GameManager.Game.PlayerJumped = false;
                resetJump = false;
            }
        }
        else
        {
            //Instantiate the ghosting trail
            timeCounter += Time.deltaTime;
            if (timeCounter >= trailTime)
            {
                timeCounter = 0;
                // The ghost sits one unit further along z, shows the current sprite, and removes
                // itself.
                GameObject ghost = Instantiate(fader, new Vector3(transform.position.x, transform.position.y, transform.position.z + 1), transform.rotation);
                SpriteRenderer ghostSprite = ghost.GetComponent<SpriteRenderer>();
                ghostSprite.sprite = spriteR.sprite;
                ghost.GetComponent<FaderScriptLevels>().CallSelfDestruction();
            }

            anim.SetFloat("ySpeed", rigidBody.velocity.y);
            if (GameManager.Game.PlayerJumped)
            {
                resetJump = true;
            }
        }


        // Example: speed 10 of a maximum of 20 gives RunSpeed 0.5.
        anim.SetFloat("RunSpeed", GameManager.Game.CurrentSpeed / GameManager.Game.MaxSpeed);
        if (isGrounded && !isSliding && !GameManager.Game.PlayerJumped)
        {
            SoundManager.PlayPlayerSfx("Running", true);
        }
    }

    public void PlayerBlink(bool blink)
    {
        // Animator parameters are only set while the object is active.
        if (gameObject.activeInHierarchy)
        {
            anim.SetBool("Blink", blink);
        }
    }

}
