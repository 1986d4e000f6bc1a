using TMPro;
using UnityEngine;

namespace Dorberen
{

    /// <summary>
    /// Speech bubble that fades in with a message and fades out again.
    /// </summary>
    public class CalloutBubbleUi : MonoBehaviour
    {

        #region VARIABLES

        [SerializeField]
        private TextMeshProUGUI _messageTextUi = null;
        [SerializeField]
        private AnimateFade _fade = null;

        #endregion VARIABLES



        #region PUBLIC FUNCTIONS

        public void Show(string message)
        {
            _messageTextUi.text = message;

            _fade.SetVisible(true);
        }

        public void Hide()
        {
            _fade.SetVisible(false);
        }

        #endregion PUBLIC FUNCTIONS

    }

}
