/*
 * Moves the locally owned player through its Rigidbody. Each Update on the owning client
 * sphere-casts for ground, sets velocity from the Move input, drains or refills stamina, and
 * passes the sprint and ground flags to the body and weapon animators. On the ground, input is
 * turned into directions that lie on the surface and gravity is switched off; in the air, input
 * only nudges the current velocity and gravity is on. The sprint speed bonus is applied locally at
 * once, while isSprinting is set on the server through commands and synced back. References are
 * copied from GroundPlayerSystem in OnStartAuthority.
 */
using Mirror;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Classe qui permet de définir les mouvements du joueur.
/// </summary>
public class GroundPlayerMovement : NetworkBehaviour
{
    #region SerializedVariable
    [Header("Reference")]
    [SerializeField] public GroundPlayerSystem groundPlayerSystem;
    [SerializeField] public GroundPlayerShoot groundPlayerShoot;
    [SerializeField] public WeaponController weaponController;

    [Header("Ground")]
    private bool isOnGround = true;

    [Header("Move")]
    [SerializeField] private float baseMoveSpeed = 3f;
    /// <summary>
    /// Largest angle in degrees between the ground normal and world up at which the player is still
    /// pulled down onto the surface; on steeper ground, uphill movement is cancelled.
    /// </summary>
    [SerializeField] private float LimitAngleClimb = 50;
    [Range(0.05f, 10f)]
    [SerializeField] private float groundCastLength = 0.1f;
    [Range(0.01f, 1f)]
    [SerializeField] private float castWide = 0.1f;
    /// <summary>
    /// Recomputed at the start of every Update; Jump also clears it as soon as the jump starts.
    /// </summary>
    public bool grounded = true;

    [Header("Sprint")]
    [SerializeField] private float sprintFactor = 0.5f;
    /// <summary>
    /// Written only by the server commands, so on the owning client it lags curSprintSpeed by one
    /// round trip.
    /// </summary>
    [SyncVar] public bool isSprinting;
    public bool isWalking;
    public bool isJumping;

    [Header("Stamina")]
    [SerializeField] public float curStamina = 100f;
    [SerializeField] public float staminaMax = 100f;
    /// <summary>
    /// With the defaults, stamina regenerates at 10 per second and drains at 20 per second: a full
    /// 100 lasts 5 seconds of sprint, and refilling from 0 takes 10 seconds.
    /// </summary>
    [SerializeField] private float regenStamina = 10f;
    [SerializeField] private float decreaseStamina = 20f;

    [Header("Jump")]
    [SerializeField] private float jumpForce = 200f;

    [SerializeField] private Animator TPSCharacterAnimator;
    #endregion

    #region Private Variable
    private Rigidbody rb;
    private PlayerControler controls;
    private SoundManager soundManager;

    /// <summary>
    /// Offset from the transform position where the ground cast starts; the gizmo draws the same
    /// point.
    /// </summary>
    public Vector3 groundCastPos;
    public RaycastHit groundHit;

    /// <summary>
    /// The cast length IsGrounded actually uses. Jump sets it to 0.1, and it returns to
    /// groundCastLength when the fall begins.
    /// </summary>
    private float usedCastLength;

    /// <summary>
    /// Extra speed that is nonzero only between StartSprint and StopSprint; the SprintSound loop
    /// runs while it is above zero.
    /// </summary>
    private float curSprintSpeed;
    private Coroutine sprintSoundProcess;
    
    /// <summary>
    /// Cleared during a jump so the landing sound plays once, on the first grounded frame
    /// afterwards.
    /// </summary>
    private bool tempGrounded = true;

    #endregion
    public event Action<float> eventStamina;

    /// <summary>
    /// Every write through the setter raises eventStamina, including the per-frame drain and regen.
    /// Writing the public field directly skips the event.
    /// </summary>
    public float CurStamina
    {
        get => curStamina;
        set
        {
            curStamina = value;
            eventStamina?.Invoke(CurStamina);
        }
    }

    public override void OnStartAuthority()
    {
        rb = GetComponent<Rigidbody>();
        controls = groundPlayerSystem.controls;
        soundManager = groundPlayerSystem.soundManager;
        usedCastLength = groundCastLength;
    }

    private void Update()
    {
        //si il n'y a pas l'autorité lors de la réplication alors la méthode est bloqué à cette endroit.
        if (!hasAuthority)
        {
            return;
        }

        //permet de vérifier en permanence si le joueur est sur le terrain ou non.
        grounded = IsGrounded();

        // A jump lasts until the vertical velocity turns negative; the normal cast length is then
        // restored so the ground can be found on the way down.
        if (isJumping)
        {
            tempGrounded = false;
            if (rb.velocity.y < 0)
            {
                isJumping = false;
                usedCastLength = groundCastLength;
            }
        }

        // This is the landing frame: the player is grounded again after the jump cleared
        // tempGrounded.
        if (grounded && !tempGrounded)
        {
            soundManager.PlaySoundOneTime("JumpAtt");
            tempGrounded = true;
        }

        Movement();

        //Si le joueur court, son endurance diminue, sinon elle se régénère.
        if (isSprinting)
        {
            StaminaManage();
            CheckADSWhileSprinting();

            // Sprint ends when local forward speed drops below 0.1 (for example when walking
            // backward or stopped) or sideways speed goes beyond ±6.
            Vector3 localVel = transform.InverseTransformDirection(rb.velocity);
            if (localVel.z < 0.1f || localVel.x < -6 || localVel.x > 6)
            {
                StopSprint();
            }
        }
        else
        {
            RegenStamina();
        }

        TPSCharacterAnimator.SetBool("IsSprinting", isSprinting);
        TPSCharacterAnimator.SetBool("IsGrounded", grounded);
        if(weaponController.localEquippedGun != null && weaponController.localEquippedGun.animator != null)
        {
            weaponController.localEquippedGun.animator.SetBool("IsSprinting", isSprinting);
        }
    }

    /// <summary>
    /// Sphere-casts down from transform.position + groundCastPos, with radius castWide and length
    /// usedCastLength. It fills groundHit, whose normal and point Movement then uses. A trigger
    /// collider does not count as ground.
    /// </summary>
    private bool IsGrounded()
    {
        //vérifie s'il le joueur touche le sol ou non sauf s'il touche un collider avec un "trigger" d'activé.
        if (Physics.SphereCast(transform.position + groundCastPos, castWide, Vector3.down, out groundHit, usedCastLength) && !groundHit.collider.isTrigger)
        {
            return true;
        }

        return false;
    }

    //Utilisez cette fonction pour mettre à jour les composants non basés sur le framerate.
    private void FixedUpdate()
    {
        if (!hasAuthority)
        {
            return;
        }
    }

    [Client]
    private void CheckCollideGround()
    {
        // Casts along the local down axis and then drops the player's own child colliders and all
        // triggers, so only outside solid colliders count.
        var hits = Physics.SphereCastAll(transform.position, 0.05f, -transform.up, groundCastLength).ToList();
        if (hits.Count > 0)
        {
            //retire les colliders du parent comme les bras ou les pieds pour ne pas créer d'erreurs.
            Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();
            foreach (var collider in colliders)
            {
                hits.Remove(hits.Find(x => x.collider == collider));
            }
            hits.RemoveAll(x => x.collider.isTrigger);
            if (hits.Count > 0)
            {
                isOnGround = true;
            }
            else
            {
                isOnGround = false;
            }
        }
        else
        {
            isOnGround = false;
        }
    }

    [Client]
    private void Movement()
    {
        Vector3 velocity = rb.velocity;
        Vector3 tempDir = Vector3.zero;

        // In the air, the input is added to the existing velocity and the horizontal part is
        // clamped to speed; gravity supplies the vertical part. For example, at speed 3 and dt
        // 0.02, full forward adds 0.12 per frame until the clamp at 3.
        if (!grounded)
        {
            Vector2 dir = controls.PlayerOnGround.Move.ReadValue<Vector2>();

            tempDir += transform.forward * dir.y;
            tempDir += transform.right * dir.x;

            float moveFactor = 1;

            if (weaponController.equippedGun != null)
            {
                if (weaponController.isADS)
                {
                    moveFactor = weaponController.equippedGun.moveFactorADS;
                }
                else
                {
                    moveFactor = weaponController.equippedGun.moveFactor;
                }
            }

            float speed = baseMoveSpeed * moveFactor + curSprintSpeed;
            velocity += tempDir * speed * Time.deltaTime * 2;
            Vector2 velocity2D = Vector2.ClampMagnitude(new Vector2(velocity.x, velocity.z), speed);
            velocity.x = velocity2D.x;
            velocity.z = velocity2D.y;

            rb.useGravity = true;
        }
        else
        {
            //Après, celui-ci il fonctionne dans tous les sens malgrès les pentes mais l'attachement des pieds est plus que moyen
            #region Speed :
            //appuie sur touche pour le clavier
            if (controls.PlayerOnGround.Move.IsPressed())
            {
                isWalking = true;
                soundManager.PlaySoundOneTime("NormalStep");
                Vector2 dir = controls.PlayerOnGround.Move.ReadValue<Vector2>();
                // On flat ground Cross(up, forward) is the player's right and Cross(up, -right) is
                // forward. With the real ground normal, both vectors lie in the slope's plane, so
                // input follows the surface.
                Vector3 vel = Vector3.Cross(groundHit.normal, transform.forward);
                tempDir += vel * dir.x;
                vel = Vector3.Cross(groundHit.normal, -transform.right);
                tempDir += vel * dir.y;
            }
            else
            {
                isWalking = false;
            }

            //creer un angle max qui doit etre vérifier ..
            if (Vector3.Angle(groundHit.normal, Vector3.up) <= LimitAngleClimb)
            {
                if (groundHit.point.y < transform.position.y)
                {
                    transform.position = Vector3.Lerp(transform.position, new Vector3(transform.position.x, groundHit.point.y + 0.01f, transform.position.z), Time.deltaTime * 9.81f);
                }
            }
            else if (tempDir.y > 0)
            {
                // On too steep a slope, an upward direction is projected onto the horizontal line
                // across the slope, so only sideways movement is kept.
                tempDir = Vector3.Project(tempDir, Vector3.Cross(groundHit.normal, Vector3.up));
            }

            float moveFactor = 1;

            if (weaponController.equippedGun != null)
            {
                if (weaponController.isADS)
                {
                    moveFactor = weaponController.equippedGun.moveFactorADS;
                }
                else
                {
                    moveFactor = weaponController.equippedGun.moveFactor;
                }
            }

            float speed = baseMoveSpeed * moveFactor + curSprintSpeed;

            // The grounded velocity is replaced outright, including its vertical part, so nothing
            // else pushes the body down while on the ground.
            velocity = tempDir * speed;

            #endregion

            rb.useGravity = false;

            // Reads the velocity before the assignment at the end of this method, so the animators
            // get last frame's value.
            Vector3 localVel = transform.InverseTransformDirection(rb.velocity);

            TPSCharacterAnimator.SetFloat("VelocityX", localVel.x);
            TPSCharacterAnimator.SetFloat("VelocityZ", localVel.z);


            // A 0.1 dead zone on either local axis decides whether the weapon plays its walk
            // animation.
            if (localVel.x > 0.1f || localVel.x < -0.1f || localVel.z > 0.1f || localVel.z < -0.1f)
            {
                if (weaponController.localEquippedGun != null && weaponController.localEquippedGun.animator != null)
                {
                    weaponController.localEquippedGun.animator.SetBool("IsWalking", true);
                }
            }
            else
            {
                if (weaponController.localEquippedGun != null && weaponController.localEquippedGun.animator != null)
                {
                    weaponController.localEquippedGun.animator.SetBool("IsWalking", false);
                }
            }
        }
        rb.velocity = velocity;
    }

    [Client]
    public void Sprint(InputAction.CallbackContext _callback)
    {
        // Sprinting can only begin with full stamina; after a full drain, regen must refill to
        // staminaMax first (10 seconds from empty with the defaults).
        if (CurStamina < staminaMax)
        {
            return;
        }

        if (_callback.started && !weaponController.isShooting && !weaponController.isADS && !weaponController.isReloading)
        {
            Vector3 localVel = transform.InverseTransformDirection(rb.velocity);
            // Sprint starts only while moving forward faster than 0.1, with sideways and vertical
            // local speed both within ±0.1; strafing or being airborne blocks it.
            if(localVel.z > 0.1f && localVel.x > -0.1f && localVel.x < 0.1f && localVel.y > -0.1f && localVel.y < 0.1f)
            {
                StartSprint();
                // The handle is kept so that StopSprint can end the step-sound loop.
                sprintSoundProcess = StartCoroutine(SprintSound());
            }
        }
    }

    [Client]
    private void StartSprint()
    {
        // The guard reads the synced flag, which stays false until the server sets it.
        if (!isSprinting)
        {
            curSprintSpeed = baseMoveSpeed * sprintFactor;
            weaponController.StartSprint();
            CmdStartSprint();
        }
    }

    [Command]
    private void CmdStartSprint()
    {
        isSprinting = true;
    }

    [Client]
    public void StopSprint()
    {
        if (isSprinting)
        {
            curSprintSpeed = 0;
            weaponController.StopSprint();
            CmdStopSprint();
        }
        // Runs even when isSprinting is false, so a sprint stopped before the server replied still
        // ends its sound loop.
        if (sprintSoundProcess != null) StopCoroutine(sprintSoundProcess);
    }

    [Command]
    private void CmdStopSprint()
    {
        isSprinting = false;
    }

    /// <summary>
    /// Coroutine qui sert à gérer les sons lorsque le joueur court.
    /// </summary>
    /// <returns></returns>
    private IEnumerator SprintSound()
    {
        // The loop follows the local sprint speed, set at once, not the synced isSprinting, which is
        // still false until the server replies.
        while (curSprintSpeed > 0)
        {
            if (grounded)
            {
                soundManager.PlaySound("NormalStep");
            }
            else
            {
                soundManager.StopSound("NormalStep");
            }
            // While sprinting, a step sound is requested every 0.2 seconds.
            yield return new WaitForSeconds(0.2f);
        }
    }

    [Client]
    private void CheckADSWhileSprinting()
    {
        if (weaponController.isADS)
        {
            StopSprint();
        }
    }

    [Client]
    private void StaminaManage()
    {
        // Stamina can dip slightly below zero for one frame; the next frame clamps it to 0 and
        // ends the sprint.
        if (CurStamina > 0)
        {
            CurStamina -= Time.deltaTime * decreaseStamina;
        }
        else
        {
            CurStamina = 0;
            StopSprint();
        }
    }

    [Client]
    private void RegenStamina()
    {
        // Regen can overshoot staminaMax by one frame's step; the next call snaps it back to
        // exactly staminaMax.
        if (CurStamina < staminaMax)
        {
            CurStamina += Time.deltaTime * regenStamina;
        }
        else
        {
            if (CurStamina != staminaMax)
            {
                CurStamina = staminaMax;
            }
        }
    }

    /// <summary>
    /// Permet de faire en sorte que l'entité saute dans le monde.
    /// </summary>
    /// <param name="_callback">outil pour pouvoir voir la touche pressée</param>
    [Client]
    public void Jump(InputAction.CallbackContext _callback)
    {
        // Ignored while airborne, and acts only in the performed phase of the input.
        if (!grounded)
        {
            return;
        }
            
        if (_callback.performed)
        {
            rb.velocity = new Vector3(rb.velocity.x, jumpForce, rb.velocity.z);
            // Lifts the body 0.15 at once as well as setting the vertical speed, and switches the
            // cast to the fixed 0.1 length used while rising.
            transform.position += Vector3.up * 0.15f;
            isJumping = true;
            grounded = false;
            usedCastLength = 0.1f;
            StopCoroutine(SprintSound());
            soundManager.PlaySoundOneTime("JumpUp");
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        foreach (var contact in collision.contacts)
        {
            // Draws a line from the cast origin to each contact point in the Scene view, for
            // debugging.
            Debug.DrawLine(transform.position + groundCastPos, contact.point);
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawSphere(transform.position + groundCastPos, 0.025f);
    }
}
