using UnityEngine;

namespace Dorberen
{
    /// <summary>
    /// The one object in a winnable microgame scene through which the microgame learns its difficulty and reports its result.
    /// </summary>
    public class MicrogameInstance : MonoBehaviour
    {
        public enum Difficulty
        {
            Easy,
            Medium,
            Hard,
        }

        public delegate void MicrogameEndedHandler(bool isWin);
        /// <summary>
        /// Raised when the microgame reports its result.
        /// </summary>
        public event MicrogameEndedHandler OnMicrogameEnded = (bool isWin) => {};

        /// <summary>
        /// Set before a microgame scene loads, and taken by that scene's instance in Awake.
        /// </summary>
        private static Difficulty _preppedDifficulty;
        private Difficulty _difficulty;

        public Difficulty difficulty
        {
            get { return this._difficulty; }
        }

        public static void PrepSceneDifficulty(Difficulty difficulty)
        {
            _preppedDifficulty = difficulty;
        }

        private void Awake()
        {
            this._difficulty = _preppedDifficulty;
        }

        /// <summary>
        /// Called by the microgame once it is won or lost.
        /// </summary>
        public void EndMicrogame(bool isWin)
        {
            this.OnMicrogameEnded(isWin);
        }
    }
}
