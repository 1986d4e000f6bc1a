/*
 * Plays an interface effect by taking the source at the effect's enum index. Each frame it moves
 * the music volume toward a goal, which DuckMusic sets either to the ducked level or back to the
 * starting volume. SetMusicFilter switches the low-pass filter on or off.
 */
using UnityEngine;

namespace Dorberen
{
    /// <summary>
    /// Plays the interface's sound effects and ducks or muffles the music.
    /// </summary>
    public class AudioController : MonoBehaviour
    {
        /// <summary>
        /// The values double as indexes into _sfxSources, so the array needs at least four entries
        /// in this order.
        /// </summary>
        public enum SfxType
        {
            Button,
            Selection,
            Highlight,
            Results,
        }

        /// <summary>
        /// One source per SfxType, in its order.
        /// </summary>
        [SerializeField]
        private AudioSource[] _sfxSources = null;
        [SerializeField]
        private AudioSource _musicSource = null;
        [SerializeField]
        private AudioLowPassFilter _musicFilter = null;
        [SerializeField]
        private float _duckedVolume = 0.3f;
        /// <summary>
        /// Volume change per second while ducking or restoring.
        /// </summary>
        [SerializeField]
        private float _duckSpeed = 2f;

        private float _musicVolume = 1f;
        private float _goalVolume = 1f;

        private void Awake()
        {
            // The volume read at Awake becomes the level that DuckMusic restores.
            this._musicVolume = this._musicSource.volume;
            this._goalVolume = this._musicVolume;
        }

        private void Update()
        {
            // At 2 per second, going from 1 to 0.3 takes 0.35 seconds; MoveTowards never
            // overshoots the goal.
            this._musicSource.volume = Mathf.MoveTowards(this._musicSource.volume, this._goalVolume, this._duckSpeed * Time.deltaTime);
        }

        public void Play(SfxType type)
        {
            this._sfxSources[(int)type].Play();
        }

        public void DuckMusic(bool isDucked, bool instant)
        {
            this._goalVolume = isDucked ? this._duckedVolume : this._musicVolume;
            if (instant)
            {
                this._musicSource.volume = this._goalVolume;
            }
        }

        public void SetMusicFilter(bool isOn)
        {
            this._musicFilter.enabled = isOn;
        }
    }
}
