using UnityEngine;

// Allows persistent storage of settings to drive the starting scene.
namespace Dorberen
{
    /// <summary>
    /// Simple persistent component for transferring state from the starting menu to the main sequencer. Contains a controlled set of options reflected in the starting menu UI.
    /// </summary>
    public class MicrogameSettings: MonoBehaviour
    {
        /// <summary>
        /// An empty name means games from every student are kept.
        /// </summary>
        private string _studentName = string.Empty;
        private bool _isForcedDifficulty;
        private MicrogameInstance.Difficulty _forcedDifficulty;
        private MicrogameMenuUi.OptionsRandom _randomType;
        private MicrogameMenuUi.OptionsFail _failType;
        private MicrogameMenuUi.OptionsSupport _supportType;
        /// <summary>
        /// -1 means no microgame number filter, since GetDatas ignores negative numbers.
        /// </summary>
        private int _microgameNumber = -1;

        public string studentName
        {
            get { return _studentName; }
            set { this._studentName = value; }
        }
        public bool isForcedDifficulty
        {
            get { return _isForcedDifficulty; }
            set { this._isForcedDifficulty = value; }
        }
        public MicrogameInstance.Difficulty forcedDifficulty
        {
            get { return _forcedDifficulty; }
            set { this._forcedDifficulty = value; }
        }
        public MicrogameMenuUi.OptionsRandom randomType
        {
            get { return _randomType; }
            set { this._randomType = value; }
        }
        public MicrogameMenuUi.OptionsFail failType
        {
            get { return _failType; }
            set { this._failType = value; }
        }
        public MicrogameMenuUi.OptionsSupport supportType
        {
            get { return _supportType; }
            set { this._supportType = value; }
        }
        public int microgameNumber
        {
            get { return _microgameNumber; }
            set { this._microgameNumber = value; }
        }

        private void Awake()
        {
            // Keeps this object alive when the menu scene is replaced.
            DontDestroyOnLoad(this.gameObject);
        }
    }
}
