/*
 * Drives the first-person player. Update reads keyboard and mouse input, and FixedUpdate applies
 * physics movement, jumping, crouching and interaction, with alternating footstep sounds timed by
 * the distance walked. Button presses are latched in Update and cleared once FixedUpdate uses
 * them, so a press between physics steps is not lost. A dialog mode, switched by GameManager,
 * freezes the body and skips all input. Mouse look turns the body for yaw and the look axis for
 * pitch, and interacting raycasts ahead to open dialog with an official or to send an item to the
 * inventory through EventManager.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    /** Move **/

    public float moveForce = 100.0f;


    /** Look **/

    private Vector2 lookAngles;
    /// <summary>
    /// Degrees of turn per unit of mouse axis; pitch is clamped to plus or minus lookMaxY.
    /// </summary>
    public float lookDelta = 5.0f;
    public float lookMaxY = 80.0f;


    /** Jump **/

    public float distanceToGround = 1.0f;

    public float jumpImpulse = 1.0f;
    public float jumpWaitTime = 0.5f;

    public float stopForce = 50.0f;
    public float walkSpeed = 6.0f;

    /// <summary>
    /// Footstep spacing in horizontal distance. After a stop, the counter restarts at distPerStep
    /// minus distFirstStep, so the first step sounds after only distFirstStep more travel.
    /// </summary>
    public float distPerStep = 2.0f;
    public float distFirstStep = 0.1f;
    public float distStopStep = 1.0f;

    /// <summary>
    /// Speed is capped at distStepMax when counting step distance, so moving faster does not make
    /// steps come quicker than at that speed.
    /// </summary>
    public float distStepMax = 1.0f;
    public float minStepTime = 0.1f;
    /// <summary>
    /// A physics step that moves no more than stepEpsilon counts as stopped.
    /// </summary>
    public float stepEpsilon = 0.001f;

    /// <summary>
    /// Above this height while airborne, a small extra downward impulse is applied every physics
    /// step.
    /// </summary>
    public float maxHeight = 3.0f;

    private bool lastGrounded = true;
    private bool isStopped = true;


    /** Game Objects **/

    public GameObject lookAxis;
    public AudioSource audioLeftFoot;
    public AudioSource audioRightFoot;
    /// <summary>
    /// Scale at start; crouching squashes y to 70 percent of it, and standing restores it.
    /// </summary>
    private Vector3 normalScale;


    /** Private Variables **/

    // Input
    private Vector2 axisMove;
    private Vector2 axisMouse;

    // Physics
    private Rigidbody body;

    // Grounding
    private int groundLayer;
    private int gameItemLayer;
    /// <summary>
    /// Bit masks built from layer numbers in Start: the ground layer alone for the grounding check,
    /// and items plus officials for interaction.
    /// </summary>
    private int groundLayerMask;
    private int interactLayerMask;

    // Button flags
    private bool buttonJump = false;
    private bool buttonInteract = false;
    private bool buttonCrouch = false;

    // Conditions
    private bool grounded = false;
    private bool crouched = false;

    private bool isDialogMode = false;
    private bool isMouseLock = false;
    /// <summary>
    /// Set when leaving dialog so that the first mouse movement afterwards is ignored.
    /// </summary>
    private bool skipLook = false;

    private float distLastStep = 0;
    private bool isJumping = false;

    private bool lastStepLeft = false;
    private float lastStepTime = 0;


    /** Game Object Names **/

    private const string tagGameItem = "GameItem";
    private const string tagGameOfficial = "Official";


    /// <summary>
    /// Touching ground or an item layer ends a jump. The landing sound and step reset only happen
    /// if a jump was in progress.
    /// </summary>
    public void OnCollisionEnter(Collision c)
    {
        if (c.gameObject.layer == groundLayer || c.gameObject.layer == gameItemLayer) {
            if (isJumping) {
                PlayJumpLand(axisMove.x == 0 && axisMove.y == 0);
                distLastStep = 0;
                lastGrounded = true;
            }
            isJumping = false;
        }
    }

    /// <summary>
    /// Entering dialog stops the body and frees the cursor but keeps the remembered lock choice in
    /// isMouseLock, so leaving dialog restores it. After victory, the cursor stays free.
    /// </summary>
    public void SetDialogMode(bool dialogMode) {
        isDialogMode = dialogMode;
        if (isDialogMode) {
            body.velocity = Vector3.zero;
            body.angularVelocity = Vector3.zero;
            bool wasMouseLock = isMouseLock;
            SetMouseLock(false);
            isMouseLock = wasMouseLock;
        } else {
            if (!GameManager.instance.isVictory) {
                SetMouseLock(isMouseLock);
                skipLook = true;
            }
        } 
    }

    void SetMouseLock(bool mouseLock) {
        if (!mouseLock) {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            isMouseLock = false;
        } else {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            isMouseLock = true;
        }
    }



    void Start()
    {
        // Physics
        body = GetComponent<Rigidbody>();

        // Look Direction    
        lookAngles = new Vector2(0, 0);

        // Scale
        normalScale = transform.localScale;

        // Ground Detection Lines
        grounded = true;
        groundLayer = LayerMask.NameToLayer("Ground");
        groundLayerMask = 1 << groundLayer;
        gameItemLayer = LayerMask.NameToLayer(tagGameItem);
        interactLayerMask = (1 << gameItemLayer) | (1 << LayerMask.NameToLayer(tagGameOfficial));

        // Init look access if needed
        if (lookAxis == null) {
            lookAxis = gameObject;
        }


        GameManager.instance.InitInventory();

        GameManager.instance.StartDialog();
        // StartDialog has just freed the cursor; this marks that it should lock again once the
        // dialog closes.
        isMouseLock = true;

        SetLookFromRotation();

        SoundManager.instance.SetMute(GameManager.instance.isMuted);
        UI_Manager.instance.SetMuteMusic(GameManager.instance.isMusicMuted);
    }

    void Update()
    {
        // Dialog - prod key to close
        if (isDialogMode) { 
            return; 
        }


        // Only one of these keys is handled per frame, in the order listed.
        if (Input.GetKeyDown(KeyCode.Tab)) {
            SetMouseLock(!isMouseLock);
        } else if (Input.GetKeyDown(KeyCode.Escape)) {
            SetMouseLock(false);
            GameManager.instance.ReturnToMenu();
        } else if (Input.GetKeyDown("m")) {
            GameManager.instance.isMuted = !GameManager.instance.isMuted;
            SoundManager.instance.SetMute(GameManager.instance.isMuted);
        } else if (Input.GetKeyDown("b")) {
            GameManager.instance.isMusicMuted = !GameManager.instance.isMusicMuted;
            UI_Manager.instance.SetMuteMusic(GameManager.instance.isMusicMuted);
        } else if (Input.GetKeyDown("v")) {
            GameManager.instance.isMouseVerticalFlip = !GameManager.instance.isMouseVerticalFlip;
        }


        // Inputs for movement
        float moveHorizontal = Input.GetAxisRaw("Horizontal");
        float moveVertical = Input.GetAxisRaw("Vertical");
        float lookHorizontal = Input.GetAxis("Mouse X");
        float lookVertical = Input.GetAxis("Mouse Y");
        if (GameManager.instance.isMouseVerticalFlip) {
            lookVertical = -lookVertical;
        }

        axisMove = new Vector2(moveHorizontal, moveVertical);
        axisMouse = new Vector2(lookHorizontal, lookVertical);


        // Set new button flags 
        if (!buttonJump) {
            buttonJump = Input.GetButton("Fire3");
        }
        if (!buttonInteract) {
            buttonInteract = Input.GetButton("Fire1");
        }

        // Check Crouch - dragged between Fire1 and Fire2
        buttonCrouch = Input.GetButton("Fire2");
        crouched = buttonCrouch;


        UpdateLook();
    }


    void FixedUpdate() 
    {
        // Dialog - prod key to close
        if (isDialogMode) { 
            return; 
        }

        // Grounded means a downward line of length distanceToGround from the pivot hits the Ground
        // layer. Item layers do not count here, though they still end a jump on collision.
        grounded = Physics.Linecast(transform.position, transform.position + Vector3.up * -distanceToGround , groundLayerMask);
        if (grounded) {
            // Jump
            if (buttonJump && !isJumping) {
                body.AddForce(Vector3.up * jumpImpulse, ForceMode.Impulse);
                PlayJumpStart(isStopped);
                isJumping = true;
            }

            // Move using physics
            if (!isJumping) {
                MovePlayer(false);
            }
        } else if (transform.position.y > maxHeight) {
            // With jumpImpulse 1, this adds a 0.1 downward impulse every physics step until the
            // body is below maxHeight.
            body.AddForce(Vector3.down * jumpImpulse * 0.1f, ForceMode.Impulse);
        }

        lastGrounded = grounded;

        buttonJump = false;

        // Crouch       
        if (crouched) {
            transform.localScale = new Vector3(normalScale.x, normalScale.y * 0.7f, normalScale.z);
        } else {
            transform.localScale = normalScale;
        }


        // Interact - interact with UI buttons and evidence panels
        if (buttonInteract) {
            // Interaction reaches 1.8 units along the look axis and only hits the item and
            // official layers.
            float lookDistance = 1.8f;

            RaycastHit hit;
            if(Physics.Raycast(lookAxis.transform.position, lookAxis.transform.forward, out hit, lookDistance, interactLayerMask)) {
                var hitObject = hit.transform.gameObject;

                if (hitObject.CompareTag(tagGameOfficial))
                {
                    GameManager.instance.StartDialog();
                }
                else if (hitObject.CompareTag(tagGameItem))
                {
                    // The GameItem may sit on the hit collider or on its parent.
                    GameItem gameitem = hit.transform.gameObject.GetComponent<GameItem>();
                    if (gameitem == null) {
                        gameitem = hit.transform.parent.gameObject.GetComponent<GameItem>();
                    }
                    EventManager.instance.gameItemEvents.Trigger("AddToInventory", gameitem);
                }
            }
            buttonInteract = false;
        }
    }

    /// <summary>
    /// Pushes the body along the input relative to its facing, with diagonal input normalised so
    /// that it is no faster.
    /// </summary>
    void MovePlayer(bool endJump) {
        //Move
        Vector3 movement = transform.right * axisMove.x + transform.forward * axisMove.y;
        movement.y = 0;
        movement.Normalize();
        body.AddForce(movement * moveForce);

        // Stop if no velocity and no input
        Vector3 velocity = new Vector3(body.velocity.x, 0.0f, body.velocity.z);
        Vector3 dir = velocity.normalized;
        float speed = velocity.magnitude;

        // With speed 6, distStepMax 1 and a 0.02 s physics step, distDelta is 0.02, so with
        // distPerStep 2 a step sounds every 100 physics steps.
        float distDelta = Mathf.Min(speed, distStepMax) * Time.fixedDeltaTime;

        isStopped = distDelta <= stepEpsilon;

        // Above walkSpeed, a braking force grows with the excess: speed 8, walkSpeed 6 and
        // stopForce 50 give 100 against the motion.
        if (speed > walkSpeed) {
            Vector3 stop = -dir * stopForce * (speed - walkSpeed);
            body.AddForce(stop);
        } else if (movement == Vector3.zero && !isStopped && !endJump && body.velocity.y < stepEpsilon) {
            // At or below walk speed with no input, horizontal velocity is zeroed, so the body
            // stops at once.
            body.velocity = new Vector3(0, body.velocity.y, 0);
            // A softer closing step plays only if enough distance has passed since the last one.
            if (distLastStep > distStopStep) {
                PlayStepSound(0.6f);
            }
        }

        // Step distance tracking
        if (!isStopped) {
            distLastStep += distDelta;
            if (distLastStep > distPerStep) {
                // Subtracting keeps the leftover distance, so spacing stays even instead of
                // restarting from zero.
                distLastStep -= distPerStep;
                PlayStepSound();
            }
        } else if (!endJump) {
            // Once stopped, the counter is primed so the next movement sounds a step soon.
            distLastStep = distPerStep - distFirstStep;
            body.velocity = new Vector3(0, body.velocity.y, 0);
        }
    }

    void PlayStepSound(float volume = 0.9f, bool ignoreMinTime = false) {
        // Avoid footstep spam
        float timeDelta = Time.time - lastStepTime;
        // ignoreMinTime lets jump sounds bypass the minStepTime gap.
        if (ignoreMinTime || timeDelta >= minStepTime) {
            // Feet alternate on every sound played, jump sounds included.
            AudioSource foot = lastStepLeft ? audioRightFoot : audioLeftFoot;
            lastStepLeft = !lastStepLeft;

            foot.volume = volume;
            foot.Play();
            lastStepTime = Time.time;
        }
    }

    void PlayJumpStart(bool isStopped) {
        // Standing jumps play both feet; the second call uses the other foot because the first
        // call flipped lastStepLeft.
        if (isStopped) {
            PlayStepSound(0.8f, true);
            PlayStepSound(0.8f, true);
        } else {
            PlayStepSound(1.0f, true);
        }
    }
    void PlayJumpLand(bool isStopped) { PlayJumpStart(isStopped); }


    /// <summary>
    /// Reads the current rotations into lookAngles so that mouse look continues from the placed
    /// orientation.
    /// </summary>
    void SetLookFromRotation() {
        lookAngles.y = lookAxis.transform.localRotation.eulerAngles.x;
        lookAngles.x = transform.rotation.eulerAngles.y;
    }

    void UpdateLook() {
        if (!isMouseLock) {
            return;
        }
        
        if (axisMouse == Vector2.zero) {
            return;
        }

        if (skipLook) {
            skipLook = false;
            return;
        }

        lookAngles += axisMouse * lookDelta;
        // The C# remainder keeps the sign, so yaw stays between minus 360 and 360 rather than 0
        // and 360.
        lookAngles.x = lookAngles.x % 360;
        lookAngles.y = Mathf.Clamp(lookAngles.y, -lookMaxY, lookMaxY);

        // With no separate look axis, both pitch and yaw are applied to the body.
        if (lookAxis == gameObject) {
            // Local X rotation so camera is level to ground
            Quaternion rotation = new Quaternion();
            rotation.eulerAngles = new Vector3(lookAngles.y, lookAngles.x, 0);
            transform.rotation = rotation;
        } else{
            // Main object spins in X, look axis spins in Y
            Quaternion yRotation = new Quaternion();
            Quaternion xRotation = new Quaternion();
            yRotation.eulerAngles = new Vector3(0, lookAngles.x, 0);
            xRotation.eulerAngles = new Vector3(lookAngles.y, 0, 0);

            transform.rotation = yRotation;
            lookAxis.transform.localRotation = xRotation;
        }
    }
}
