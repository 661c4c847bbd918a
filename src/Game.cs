/*
 * Keeps one persistent Game instance, reachable as Game.s, that tracks the two PlayerMovement
 * fighters and the current GameState. Fighters register by side, -1 for player one and 1 for
 * player two. Once both have a controller assigned, the state becomes IsPlaying and onGameStart
 * fires. Entering PlayerWon through SetGameState fires onPlayerWon.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Events;

namespace Ralbetra
{
    public enum GameState
    {
        StartScene,
        DeviceSelection,
        IsPlaying,
        PlayerWon,
        Paused

    }
    public class Game : MonoBehaviour
    {
        public static Game s;
        // knows which controller is Player 1 and which is Player 2

        public PlayerMovement player1;
        public PlayerMovement player2;
        public GameState state
        {
            get; // allows to be read
            protected set; // allows to be set but not in Unity's inspector
        }

        public UnityEvent onGameStart;
        public UnityEvent onPlayerWon;

        void Awake()
        {
            // The first instance survives scene loads, and any later copy, such as one in a
            // reloaded scene, destroys itself.
            if ( s == null )
            {
                s = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public void SetGameState( GameState state )
        {
            this.state = state;
            if ( state == GameState.PlayerWon )
            {
                onPlayerWon.Invoke();
            }
        }

        public void AssignPlayer( int playerNumber, PlayerMovement movement )
        {
            // Any number other than -1 or 1 registers nothing.
            if( playerNumber == -1 )
            {
                player1 = movement;
            }
            if( playerNumber == 1 )
            {
                    player2 = movement;  
            }
        }
        public void AssignDevice( int playerNumber, InputDevice device )
        {
            PlayerMovement player = GetPlayerMovement(playerNumber);
            if (player == null)
                return;
            player.SetController(device);
            // Both players must have registered before this runs, because player1 and player2 are
            // read here.
            if (player1.device != null && player2.device != null)
            {
                // This fires when the second of the two sides receives its device.
                state = GameState.IsPlaying;
                onGameStart.Invoke();
            }
        }

        public PlayerMovement GetPlayerMovement(int playerNumber)
        {
            switch (playerNumber)
            {
                case -1:
                    return player1;
                case 1:
                    return player2;
                default:
                    return null;
            }
        }
    }
}
