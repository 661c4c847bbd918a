using UnityEngine;

namespace Ralbetra
{

    public class Player : MonoBehaviour
    {
        // initialize a score variable that can only be read from outside of this class
        public int playerScore
        {
            // Readable from anywhere, writable only here or in subclasses.
            get;
            protected set;
        }
        public string playerName = "Unnamed player";
        public PlayerVisuals visuals;

        void Start()
        {
            // With no visuals assigned, no listener is added and the score never increases from
            // clicks.
            visuals?.onButtonClick.AddListener(AddScore);
        }

        public void AddScore()
        {
            // Increments by one per click; the display is refreshed right after.
            playerScore += 1;
            visuals?.ScoreUpdate(playerScore);
        }

    }
}
