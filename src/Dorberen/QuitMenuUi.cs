/*
 * Binds a confirm button that plays the button sound and then asks the application to quit, which
 * Unity ignores when running in the editor.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Dorberen
{

    public class QuitMenuUi : MonoBehaviour
    {

        #region VARIABLES

        [SerializeField]
        private Button _confirmButtonUi = null;

        #endregion VARIABLES



        #region UNITY FUNCTIONS

        private void Awake()
        {
            _confirmButtonUi.onClick.AddListener(_OnQuit);
        }

        #endregion UNITY FUNCTIONS



        #region PRIVATE FUNCTIONS

        private void _OnQuit()
        {
            ComboManager.instance.audioController.Play(AudioController.SfxType.Button);

            Application.Quit();
        }

        #endregion PRIVATE FUNCTIONS

    }

}
