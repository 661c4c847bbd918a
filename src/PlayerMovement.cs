/*
 * Moves one fighter horizontally from its own controller's stick and forwards its button presses
 * to PlayerCombat. Input is accepted only from the device set by SetController or
 * AttachController. It is also accepted only in the IsPlaying or PlayerWon states, so presses
 * during device selection do nothing. Awake registers the fighter with Game by playerNumber, which
 * is -1 or 1.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Ralbetra
{
    public class PlayerMovement : MonoBehaviour
    {
        public float speed = 15;
        // knows which controller the player is using
        public InputDevice device
        { 
            get;
            protected set;
        }
        public int playerNumber;
        private Enemy myHealthScript;
        float horizontalMovement;
        public PlayerCombat playerCombat;
        public Animator animator;
        public SpriteRenderer spriteRenderer;
        public AudioSource audioSource;
  
        void Awake()
        {
            myHealthScript = GetComponent<Enemy>();
            // Game.s must already exist at this point.
            Game.s.AssignPlayer(playerNumber, this);
        }
        void FixedUpdate()
        {
            // Moves speed units per second at full stick, 15 by default.
            GetComponent<Rigidbody2D>().MovePosition(transform.position + new Vector3(horizontalMovement, 0) * speed * Time.deltaTime);
            // This threshold filters tiny stick drift. The walking animation follows it, and the
            // audio source plays at full volume only while moving.
            bool isMoving = Mathf.Abs(horizontalMovement) > 0.01f;
            animator.SetBool("isWalking", isMoving);
            audioSource.volume = isMoving ? 1 : 0;
        } 

        public void ChangeMovement(InputAction.CallbackContext context)
        {
            if (!myHealthScript.isDead)
            {

                if (Game.s.state == GameState.PlayerWon || Game.s.state == GameState.IsPlaying)
                {
                    if (context.control.device == device)
                    {
                        // A cancelled action reports zero, so the fighter stops when the stick is
                        // released. For example, a half tilt of 0.5 at speed 15 moves 7.5 units
                        // per second.
                        horizontalMovement = context.canceled ? 0 : context.ReadValue<float>();
                    }
                }
            }
        }

        public void AttachController(InputAction.CallbackContext context)
        {
            if (device == null)
                device = context.control.device;
        }

        public void SetController(InputDevice device)
        {
            this.device = device;
            Debug.Log(device);
            // Assigning null hides the fighter's object.
            if (this.device == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
        }

        public void Defend(InputAction.CallbackContext context)
        {
            ReadButton( PlayerState.defend, context );
            
        }

        public void attack(InputAction.CallbackContext context)
        {
            ReadButton( PlayerState.attack, context );
        }

        public void specialattack(InputAction.CallbackContext context)
        {
            ReadButton( PlayerState.specialAttack, context );
        }

        public void ReadButton(PlayerState state, InputAction.CallbackContext context)
        {
            if (context.control.device == device)
            {
                // Keeps it from doing stuff as soon as device joins and not when the game starts.
                if( Game.s.state == GameState.PlayerWon || Game.s.state == GameState.IsPlaying )
                {
                    // A press yields true and starts the action; a release yields false, which
                    // PlayerCombat ignores.
                    playerCombat.SetState(state, context.ReadValueAsButton());
                }
            }
        }

        public void SetDie()
        {
            // Stops movement, and the isDead check in ChangeMovement then rejects further stick
            // input.
            horizontalMovement = 0;
        }

    }
}
