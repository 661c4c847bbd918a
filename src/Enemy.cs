/*
 * Holds a fighter's health and mirrors it on a slider whose fill colour shifts toward
 * lowHealthColor as health drops. Each hit flashes the sprite. When health reaches zero, the round
 * ends as PlayerWon and this fighter's movement stops.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ralbetra
{
    public class Enemy : MonoBehaviour
    {
        public int maxHealth = 400;

        // I called it this and it's still here to this day
        // whatever you find this evil variable, don't even think for one second about tampering with it
        public int currentHealth { get; protected set;} 
        public bool isDead { get; protected set; }
        public Slider slider;
        public Image fill;
        Color startColor;
        public Color lowHealthColor;
        public float lowHealthLimitMin = 40;
        public float highHealthLimitMin = 100;
        SpriteRenderer spriteRenderer;
        public Color damageColor;
        Animator animator;

        void Start()
        {
            isDead = false;
            animator = GetComponent<Animator>();
            currentHealth = maxHealth;
            slider.maxValue = maxHealth;
            slider.value = currentHealth;
            spriteRenderer = GetComponent<SpriteRenderer>();

            startColor = fill.color;
        }

        public void TakeDamage(int damage)
        {
            currentHealth -= damage;
            slider.value = currentHealth;
            float range = highHealthLimitMin - lowHealthLimitMin;
            // With the defaults the range is 60. At 70 health, t = (70 - 40) / 60 = 0.5, giving a
            // half blend. At 40 or below the fill is fully lowHealthColor, and at 100 or above it
            // keeps its starting colour.
            float t = Mathf.Clamp01((currentHealth - lowHealthLimitMin)/range);
            fill.color = Color.Lerp(lowHealthColor, startColor, t);
            Debug.Log(currentHealth);
            if (currentHealth <= 0)
            {
                Die();
            }
            spriteRenderer.color = damageColor;
        }
        void Die()
        {
            Debug.Log(gameObject.name + " died!");
            animator.SetBool("dying",true);
            isDead = true;
            Game.s.SetGameState( GameState.PlayerWon );
            // Requires a PlayerMovement on the same object.
            GetComponent<PlayerMovement>().SetDie();
        }

        void Update()
        {
            // Fades the hit flash back toward white by 1% of the gap each frame, so the fade speed
            // depends on frame rate.
            spriteRenderer.color = Color.Lerp(spriteRenderer.color, Color.white, 0.01f);
        }
    }
}
