/*
 * Runs the results screen: it shows the final score, and its two buttons either start another
 * round or return to the menu through ComboManager. SetVisible toggles the whole object, and on
 * showing it applies the music filter and plays the results sound.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorberen {

    public class MicrogameResultsUi : MonoBehaviour
    {

        #region VARIABLES

        [SerializeField]
        private TextMeshProUGUI _scoreTextUi = null;

        [SerializeField]
        private Button _againButtonUi = null;
        [SerializeField]
        private Button _menuButtonUi = null;

        #endregion VARIABLES



        #region UNITY FUNCTIONS

        // Start is called before the first frame update
        private void Start()
        {
            // Listeners are added in Start, so clicks only work once the object has been active
            // for a frame.
            _againButtonUi.onClick.AddListener(OnAgain);
            _menuButtonUi.onClick.AddListener(OnMenu);
        }

        #endregion UNITY FUNCTIONS



        #region PRIVATE FUNCTIONS

        /// <summary>
        /// Goes straight back into play, with no button sound here, unlike the menu button.
        /// </summary>
        private void OnAgain()
        {
            ComboManager.instance.GoToGame();
        }

        private void OnMenu()
        {
            ComboManager.instance.audioController.Play(AudioController.SfxType.Button);

            ComboManager.instance.GoToMenu();
        }

        #endregion PRIVATE FUNCTIONS



        #region PUBLIC FUNCTIONS

        public void SetVisible(bool isVisible)
        {
            gameObject.SetActive(isVisible);

            if (isVisible)
            {
                // The filter is only turned on here; hiding does not turn it back off.
                ComboManager.instance.audioController.SetMusicFilter(true);

                ComboManager.instance.audioController.Play(AudioController.SfxType.Results);
            }
        }

        public void SetScore(int score)
        {
            _scoreTextUi.text = score.ToString();
        }

        #endregion PUBLIC FUNCTIONS

    }

}
