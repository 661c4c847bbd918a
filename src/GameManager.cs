/*
 * Records the first GameManager as a static singleton. A later instance only logs an error and
 * leaves the existing reference in place; it does not destroy itself.
 */
using UnityEngine;

namespace Ralbetra
{
    public class GameManager : MonoBehaviour
    {
        public static GameManager singleton;

        private void Awake()
        {
         // if the singleton has already been initialized
            if (singleton != null)    
            {
                Debug.LogError("Game Manager singleton already exists! There should be only one (and only).");
                return;
            }
            singleton = this;
            Debug.Log("I am an Game Manager and I am working.)");
        }
    }
}
