using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Dorberen
{
    /// <summary>
    /// Lives from the menu scene on for the whole program: holds the microgame dictionary and the audio, shows or hides the show's canvas, and moves between the menu and the game scenes.
    /// </summary>
    public class ComboManager : MonoBehaviour
    {
        public enum GameState
        {
            Wrapper,
            Microgame,
        }

        public static ComboManager instance { get; private set; }

        [SerializeField]
        private MicrogameDictionary _allMicrogames;
        [SerializeField]
        private AudioController _audioController;
        [SerializeField]
        private string _gameSceneName = "Game";
        [SerializeField]
        private string _menuSceneName = "Menu";

        public MicrogameDictionary allMicrogames
        {
            get { return this._allMicrogames; }
        }

        public AudioController audioController
        {
            get { return this._audioController; }
        }

        /// <summary>
        /// The first copy is kept across scenes; the copy in a menu scene loaded again removes itself.
        /// </summary>
        private void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(this.gameObject);
                return;
            }

            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }

        /// <summary>
        /// The wrapper state shows the show's canvas and the microgame state hides it. The canvas switches at once either way.
        /// </summary>
        public void SetState(GameState state, bool instant)
        {
            MicrogameSequencer sequencer = FindObjectOfType<MicrogameSequencer>();
            if (sequencer != null)
            {
                sequencer.SetVisible(state == GameState.Wrapper);
            }
        }

        public void GoToGame()
        {
            this.StartCoroutine(this.ExecuteGoTo(this._gameSceneName));
        }

        public void GoToMenu()
        {
            this.StartCoroutine(this.ExecuteGoTo(this._menuSceneName));
        }

        private IEnumerator ExecuteGoTo(string sceneName)
        {
            // A microgame scene still loaded is unloaded before the next scene replaces the show.
            MicrogameSequencer sequencer = FindObjectOfType<MicrogameSequencer>();
            if (sequencer != null)
            {
                yield return sequencer.ExecuteStopMainRoutine();
            }

            // The results screen muffles the music; leaving it lifts that.
            this._audioController.SetMusicFilter(false);

            SceneManager.LoadScene(sceneName);
        }
    }
}
