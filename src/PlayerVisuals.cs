/*
 * Shows a score as text and rebroadcasts a UI button click through onButtonClick, which Player
 * listens to in order to add a point.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;


namespace Ralbetra
{
    public class PlayerVisuals : MonoBehaviour
    {
        public TextMeshProUGUI text;
        public UnityEvent onButtonClick;
        public void ScoreUpdate(int score)
        {
            text.text = "score: " + score;
        }

        public void ButtonClick()
        {
            onButtonClick.Invoke();
        }

    }
}
