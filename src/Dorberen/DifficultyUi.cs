using TMPro;
using UnityEngine;

namespace Dorberen
{

    /// <summary>
    /// Shows the current difficulty, with a lock when the menu forced it.
    /// </summary>
    public class DifficultyUi : MonoBehaviour
    {

        #region VARIABLES

        [SerializeField]
        private TextMeshProUGUI _difficultyTextUi = null;
        [SerializeField]
        private GameObject _lockEnableHandle = null;
        [SerializeField]
        private AnimateFlashBase _flash = null;

        #endregion VARIABLES



        #region PUBLIC FUNCTIONS

        public void SetLocked(bool isLocked)
        {
            _lockEnableHandle.SetActive(isLocked);
        }

        /// <summary>
        /// Shows the difficulty's name, flashing unless instant.
        /// </summary>
        public void SetDifficulty(MicrogameInstance.Difficulty difficulty, bool instant)
        {
            _difficultyTextUi.text = difficulty.ToString();

            if (!instant)
            {
                _flash.Flash();
            }
        }

        #endregion PUBLIC FUNCTIONS

    }

}
