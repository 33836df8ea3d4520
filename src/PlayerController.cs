/*
 * Moves one player over the trampoline each frame: Update applies gravity and reads input, then
 * either bounces the player off the wave surface sampled from the shared WaveController or, beyond
 * a radius of 10 from the world origin, lets them fall to the ground, where they die and tell
 * GameManager. Landing records the impact speed in hitSpeed, and leaving the surface turns it into
 * a new wave, so players push each other with the waves they make. GameManager reads and resets
 * dead and startPos between rounds.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    private float groundheight = 1;

    public AudioClip BounceSound;
    public AudioClip lose;
    public AudioClip win;
    WaveController wc;
    public AudioSource audioSourceForAll;

    public float hitSpeed;
    float distanceFromGround;

    public Vector3 startPos;

    public bool airborne;
    public bool rebounding;
    public bool dead;
    public bool facingRight;
    public bool waveCooled;

    /// <summary>
    /// Shared by every player; it scales gravity, bounce force, jump input and wave strength
    /// together.
    /// </summary>
    public static float totalSpeed = 1.5f;

    public int playerNumber;

    Vector2 horizontalVelocity;
    float yVelocity;

    string jumpButton = "P1 Jump";
    string xAxis = "P1 Horizontal";
    string yAxis = "P1 Vertical";

    public Vector3 groundNormal;

    Vector2 inputForce;
    float inputJump;

    float previousY;

    Animator ani;

    // Start is called before the first frame update
    void Start()
    {

        ani = GetComponent<Animator>();
        ani.logWarnings = false;

        // Registers with the object tagged Trampoline, which then copies this transform's position
        // to its shader each frame.
        wc = GameObject.FindGameObjectWithTag("Trampoline").GetComponent<WaveController>();
        wc.RegisterPlayerTransform(transform);
        waveCooled = true;

        startPos = transform.position;

        // Picks the input axis and button names for this player; any number other than 1 to 4
        // keeps the P1 defaults.
        switch (playerNumber)
        {
            case 1:
                jumpButton = "P1 Jump";
                xAxis = "P1 Horizontal";
                yAxis = "P1 Vertical";
                break;
            case 2:
                jumpButton = "P2 Jump";
                xAxis = "P2 Horizontal";
                yAxis = "P2 Vertical";
                break;
            case 3:
                jumpButton = "P3 Jump";
                xAxis = "P3 Horizontal";
                yAxis = "P3 Vertical";
                break;
            case 4:
                jumpButton = "P4 Jump";
                xAxis = "P4 Horizontal";
                yAxis = "P4 Vertical";
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
        

        // The 0.1 dead zone keeps small stick drift from turning the sprite; flipX is true when
        // facing right.
        if(!facingRight && Input.GetAxis(xAxis) > 0.1f)
        {
            facingRight = true;
        } else if(Input.GetAxis(xAxis) < -0.1f)
        {
            facingRight = false;
        }
        GetComponent<SpriteRenderer>().flipX = facingRight;

        // Gravity is 9.81 × 1.5 = 14.715 units per second squared, applied before either physics
        // branch.
        yVelocity -= 9.81f * totalSpeed * Time.deltaTime;
        
        InputMovement();

        // Squared horizontal distance from the world origin, which avoids a square root: at (6, y,
        // 8) it is 36 + 64 = 100, not under 100, so the player falls.
        if((Vector3.zero - new Vector3(transform.position.x, 0, transform.position.z)).sqrMagnitude < 10*10)
        {
            TrampolinePhysics();
        } else
        {
            FallingPhysics();
        }

        

        transform.position += new Vector3(horizontalVelocity.x, yVelocity, horizontalVelocity.y) * Time.deltaTime;

        ani.SetFloat("yVelocity", yVelocity);
        ani.SetFloat("yPosistion", transform.position.y);

        // hitSpeed is zero in the air, and the ratio has no value there.
        if (hitSpeed != 0)
        {
            ani.SetFloat("yBlendTreeVel", yVelocity /Mathf.Abs(hitSpeed) * 10);
        }
    }

    /// <summary>
    /// Ground height is 1; reaching it stops all motion and, only the first time in a round, marks
    /// the player dead so that PlayerKilled counts them once.
    /// </summary>
    void FallingPhysics()
    {
        if (transform.position.y <= groundheight)
        {
            horizontalVelocity = Vector2.zero;
            yVelocity = 0.0f;

            if(transform.position.y != groundheight)
            {
                transform.position = new Vector3(transform.position.x,
            groundheight,
            transform.position.z);
            }

            

            if (!dead)
            {
                dead = true;
                ani.SetBool("Dead", true);
                Camera.main.GetComponent<GameManager>().PlayerKilled();

                audioSourceForAll.PlayOneShot(lose);
            }


            
        }
        else
        {

        }

        // Limits horizontal speed to 5 while off the trampoline.
        horizontalVelocity = Vector2.ClampMagnitude(horizontalVelocity, 5);
    }



    void TrampolinePhysics()
    {

        WaveController.WaveInfo wInfo = wc.GetWaveAtPosition(new Vector3(transform.position.x, 0, transform.position.z));

        // The 1.5 offset keeps the player's position above the sampled wave surface.
        float height = wInfo.height + 1.5f;

        if (transform.position.y <= height)
        {
            Debug.DrawRay(transform.position, Vector3.up * (transform.position.y - height));
            // Only the first frame of contact stores the downward speed, so hitSpeed holds the
            // impact speed for as long as the contact lasts.
            if (airborne)
            {
                hitSpeed = yVelocity;
                audioSourceForAll.PlayOneShot(BounceSound);
            }
            airborne = false;

            horizontalVelocity *= .95f;
            // The push along the summed wave directions grows with the wave's height and with how
            // deep the player sits below the surface.
            horizontalVelocity += wInfo.pushDir * wInfo.height * 2.5f * Mathf.Abs(transform.position.y - height) * totalSpeed * Time.deltaTime;

            // Works like a spring: upward acceleration is 100 × 1.5 = 150 per unit of depth per
            // second.
            yVelocity += 100 * Mathf.Abs(transform.position.y - height) * totalSpeed * Time.deltaTime;
        }
        else
        {

            horizontalVelocity += inputForce * Time.deltaTime;

            // On the first frame off the surface, a wave is made from the impact speed (hitSpeed
            // -10 gives 10 / 1.5 × 0.2 ≈ 1.33 strength), and upward speed is raised to at least 2.
            if (!airborne)
            {
                if (waveCooled)
                {
                    waveCooled = false;
                    wc.MakeWave(new Vector3(transform.position.x, 0, transform.position.z), Mathf.Abs(hitSpeed / totalSpeed) * .2f);
                    // Limits this player to one wave per second; resetWaveCooldown is called by
                    // name.
                    Invoke("resetWaveCooldown", 1);
                }


                yVelocity = Mathf.Max(yVelocity, 2f);
            }

            hitSpeed = 0.0f;
            airborne = true;
        }

        // While jump is held, inputJump is -14.715, equal to gravity, so the button pulls the
        // player down harder instead of lifting them, giving a harder hit on the surface.
        yVelocity += inputJump * Time.deltaTime;
        yVelocity = Mathf.Clamp(yVelocity, -14, 12);
    }

    void resetWaveCooldown()
    {
        waveCooled = true;
    }

    void InputMovement()
    {
        inputForce = Vector2.ClampMagnitude(Vector2.right * Input.GetAxis(xAxis) + Vector2.up * Input.GetAxis(yAxis), 1) * 10;

        inputJump = (Input.GetButton(jumpButton) ? -1 : 0) * 9.81f * totalSpeed;
        

    }

    /// <summary>
    /// Airborne steering: the first airborne frame after a touchdown gets a 6× push and clears
    /// hitSpeed, and later frames get 2×.
    /// </summary>
    void PlayerMovement()
    {
        if (airborne) // Midair movement
        {
            Vector2 inputForce = Vector2.ClampMagnitude(Vector2.right * Input.GetAxis(xAxis) + Vector2.up * Input.GetAxis(yAxis), 1);
            if (rebounding)
            {
                inputForce *= 6 * totalSpeed;
                rebounding = false;
                hitSpeed = 0.0f;
            }
            else
            {
                inputForce *= 2 * totalSpeed;
            }
            horizontalVelocity += inputForce * 5 * Time.deltaTime;
        }
        else
        {
            rebounding = true;
        }

        if (Input.GetButton(jumpButton))
        {
            yVelocity -= 9.81f * totalSpeed * Time.deltaTime;
        }
    }
}
