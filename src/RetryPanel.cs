/*
 * Keeps its object hidden until Game raises onPlayerWon, then shows it, and removes the listener
 * when destroyed.
 */
using UnityEngine;

namespace Ralbetra
{
    public class RetryPanel : MonoBehaviour
    {
        void Awake()
        {
            gameObject.SetActive(false);
            Game.s.onPlayerWon.AddListener(PlayerWon);
        }
        void PlayerWon()
        {
            gameObject.SetActive(true);
        }
        void OnDestroy()
        {
            Game.s.onPlayerWon.RemoveListener(PlayerWon);
        }
    }
}
