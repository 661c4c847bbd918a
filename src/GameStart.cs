/*
 * Keeps its object hidden until Game raises onGameStart. Game.s must already exist when this Awake
 * runs.
 */
using UnityEngine;

namespace Ralbetra
{
    public class GameStart : MonoBehaviour
    {
        void Awake()
        {
            // The listener is added before deactivation, so it stays registered while the object
            // is hidden.
            Game.s.onGameStart.AddListener(OnGameStart);
            gameObject.SetActive(false);
        }
        void OnGameStart()
        {
            gameObject.SetActive(true);
        }
        void OnDestroy()
        {
            Game.s.onGameStart.RemoveListener(OnGameStart);
        }
    }
}
