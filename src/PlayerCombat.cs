/*
 * Runs one fighter's timed combat actions. SetState starts an attack, special attack or defend
 * only from idle or walking, and it arms a countdown. Update counts that down. At zero it clears
 * the animator flags, applies the action's effect and returns to idle. Attacks therefore land at
 * the end of their timer and hit colliders on enemyLayers within attackRange of attackPoint. A
 * fighter whose Enemy component reports dead can neither start actions nor attack.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

namespace Ralbetra
{
    public enum PlayerState
    {
        idle,
        walking,
        attack,
        specialAttack,
        defend
    }
    public class PlayerCombat : MonoBehaviour
    {
        public Transform attackPoint;
        public LayerMask enemyLayers;

        public float attackRange = 0.5f;
        public int attackDamage = 20;
        public int specialAttackDamage = 20;
        public float attackAnimationTime = 1.0f;
        public float specialAttackAnimationTime = 2.0f;
        public float defendAnimationTime = 1.5f;
        /// <summary>
        /// Defaults to idle, so the first Update only clears the animator flags.
        /// </summary>
        PlayerState currentState;
        float currentAnimationTime;
        bool isDefending;
        public Animator animator;
        private Enemy myHealthScript;
        public AudioSource audioSource;
        public AudioClip deflectClip;
        public AudioClip hitClip;

        void Awake()
        {
            myHealthScript = GetComponent<Enemy>();
        }
        void Update()
        {
            // While idle the timer sits at or below zero, so this branch runs every frame and only
            // calls Reset.
            if (currentAnimationTime <= 0)
            {
                Reset();
                switch (currentState)
                {
                    case PlayerState.attack:
                        // With the default 1.0 second timer, damage is dealt about one second
                        // after the press rather than on it.
                        Attack(attackDamage);
                        break;
                    case PlayerState.specialAttack:
                        Attack(specialAttackDamage);
                        break;
                    case PlayerState.defend:
                        // Protection lasts for defendAnimationTime, which is 1.5 seconds by
                        // default.
                        isDefending = false;
                        break;
                    case PlayerState.idle:
                        break;
                    case PlayerState.walking:
                        break;
                }
                currentState = PlayerState.idle;
                return;
            }

            currentAnimationTime -= Time.deltaTime;
        }
        void Reset()
        {
            animator.SetBool("attacks", false);
            animator.SetBool("defend", false);
        }
        public void Attack(int damage)
        {
            if (!myHealthScript.isDead)
            {
                // Detect enemies in range
                Collider2D[] hitEnemies = Physics2D.OverlapCircleAll(attackPoint.position, attackRange, enemyLayers);

                // deal damage to them
                foreach (var enemy in hitEnemies)
                {
                    DamageEnemy(damage, enemy);

                }
            }
        }
        void DamageEnemy(int damage, Collider2D enemy)
        {
            Enemy EnemyHealth = enemy.GetComponent<Enemy>();
            PlayerCombat playerCombat = enemy.GetComponent<PlayerCombat>();
            // Both a defending target and this fighter's own collider take the else branch.
            if (!playerCombat.isDefending && playerCombat != this)
            {
                EnemyHealth.TakeDamage(damage);
                audioSource.PlayOneShot(hitClip);
                Debug.Log("Enemy health: " + EnemyHealth.currentHealth);
                // TakeDamage has already updated isDead, so the winning animation starts on the
                // killing blow.
                if (EnemyHealth.isDead)
                {
                    MonoBehaviour.print(name + "  Dead lol");
                    animator.SetBool("Won", true);
                }
            }
            else { 
                audioSource.PlayOneShot(deflectClip);
                Debug.Log("Defended"); 
            
            }

        }

        void OnDrawGizmosSelected()
        {
            if (attackPoint == null)
                return;
            // Debug attack range
            Gizmos.DrawWireSphere(attackPoint.position, attackRange);
        }


        public void SetState(PlayerState state, bool value)
        {
            if (!myHealthScript.isDead)
            {
                // A press made while an action is still running is dropped, not queued.
                if (currentState == PlayerState.idle || currentState == PlayerState.walking)
                {
                    // Releases arrive as false and change nothing here, so actions end only when
                    // their timer runs out.
                    if (value)
                    {
                        switch (state)
                        {
                            case PlayerState.attack:
                                animator.SetBool("attacks", true);
                                currentAnimationTime = attackAnimationTime;
                                break;
                            case PlayerState.specialAttack:
                                // No animator flag is set for the special attack; only its timer
                                // runs.
                                currentAnimationTime = specialAttackAnimationTime;
                                break;
                            case PlayerState.defend:
                                animator.SetBool("defend", true);
                                currentAnimationTime = defendAnimationTime;
                                isDefending = true;
                                break;
                        }
                        currentState = state;
                    }
                }
            }
        }
    }
}
