/*
 * Represents one student tile: it shows a microgame preview, a scrolling background with random
 * speed and direction, selected and lost overlays, and a timed reaction bubble. SetReaction arms a
 * countdown that Update runs down, keeping the bubble hidden for a random delay, then showing it
 * for _reactionDuration, then hiding it again. SetData refreshes the preview sprite on both the
 * main and flash images.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dorberen
{

    public class StatusTileUi : MonoBehaviour
    {

        #region DEFINITIONS

        public enum ReactionType
		{
            Hello,
            Good,
            Bad,
		}

        #endregion DEFINITIONS



        #region VARIABLES

        public Sprite iconSprite { get { return _mainImageUi.sprite; } }

        [SerializeField]
        private Image _mainImageUi = null;
        [SerializeField]
        private GameObject _loseEnableHandle = null;
        /// <summary>
        /// Mirrors the lose overlay; only SetLose changes it.
        /// </summary>
        private bool _hasLost = false;
        public bool hasLost { get { return _hasLost; } }

        [SerializeField]
        private UvScrollerUi _uvScroller = null;
        [SerializeField]
        private Vector2 _uvBasis = Vector2.one;
        /// <summary>
        /// Range of the random multiplier applied to _uvBasis, picked once per tile in Awake.
        /// </summary>
        [SerializeField]
        private Vector2 _uvFactorRange = new Vector2(0.66f, 1.33f);

        [SerializeField]
        private GameObject _selectedEnableHandle = null;

        [SerializeField]
        private AnimateFlashUI _flash = null;

        [SerializeField]
        private GameObject _reactionEnableHandle = null;
        [SerializeField]
        private Image _reactionImageUi = null;
        [SerializeField]
        private float _reactionDuration = 1f;
        [SerializeField]
        private Vector2 _reactionDelayRange = new Vector2(0f, 1f);
        [SerializeField]
        private Sprite[] _helloReactionSprites = null;
        [SerializeField]
        private Sprite[] _goodReactionSprites = null;
        [SerializeField]
        private Sprite[] _badReactionSprites = null;
        /// <summary>
        /// Remaining time of a pending or visible reaction; -1 means none is running.
        /// </summary>
        private float _reactionT = -1f;
        private float _delay = 0f;

        private MicrogameData _data;
        public MicrogameData lastData { get { return _data; } }

        #endregion VARIABLES



        #region UNITY FUNCTIONS

        private void Awake()
        {
            // Scales the basis by one random factor and then flips each axis sign with even odds,
            // so tiles scroll at different speeds and in different directions.
            Vector2 speed = _uvBasis * Random.Range(_uvFactorRange.x, _uvFactorRange.y);
            speed.x *= Random.value < 0.5f ? 1f : -1f;
            speed.y *= Random.value < 0.5f ? 1f : -1f;
            _uvScroller.SetSpeed(speed);
        }

        private void Update()
        {
            // Countdown starts at duration + delay. The bubble stays hidden while the remaining
            // time is at least the duration, which covers the delay. With a duration of 1 and a
            // delay of 0.4, the bubble is hidden for 0.4 s and shown for 1 s.
            if (_reactionT >= 0f)
			{
                _reactionT -= Time.deltaTime;

                _reactionEnableHandle.SetActive(_reactionT < _reactionDuration);

                if (_reactionT <= 0f)
				{
                    // Returns to the -1 sentinel, so Update stops touching the bubble until the
                    // next reaction.
                    _reactionT = -1f;

                    _reactionEnableHandle.SetActive(false);
                }
			}
        }

        #endregion UNITY FUNCTIONS



        #region PUBLIC FUNCTIONS

        public void SetData(MicrogameData data, bool clearReaction = true)
        {
            _data = data;

            Sprite previewSprite = data.previewSprite;
            _mainImageUi.sprite = previewSprite;

            // The flash graphic gets the same sprite only when it is an Image.
            Image flashImageUi = _flash.flashGraphicUI as Image;
            if (flashImageUi != null)
			{
                flashImageUi.sprite = previewSprite;
            }

            if (clearReaction)
			{
                _reactionT = -1f;
                _reactionEnableHandle.SetActive(false);
            }
        }

        public void SetSelected(bool isSelected)
        {
            _selectedEnableHandle.SetActive(isSelected);
        }

        public void SetLose(bool isLose)
        {
            _loseEnableHandle.SetActive(isLose);
            _hasLost = isLose;

            // A lost tile cannot stay highlighted.
            if (isLose)
            {
                SetSelected(false);
            }
        }

        public void SetReaction(ReactionType type)
        {
            Sprite[] sprites = null;
            switch (type)
			{
                case ReactionType.Hello:
                    sprites = _helloReactionSprites;
                    break;
                case ReactionType.Good:
                    sprites = _goodReactionSprites;
                    break;
                case ReactionType.Bad:
                    sprites = _badReactionSprites;
                    break;
            }

            // Hides any current bubble first, so a new reaction restarts with its own delay
            // instead of continuing the old one.
            _reactionEnableHandle.SetActive(false);

            if (sprites != null)
            {
                _delay = Random.Range(_reactionDelayRange.x, _reactionDelayRange.y);

                int randomIndex = Random.Range(0, sprites.Length);
                _reactionImageUi.sprite = sprites[randomIndex];
                _reactionT = _reactionDuration + _delay;
            }
        }

        public void Flash()
        {
            _flash.Flash();

            // The flash and the selection sound always go together.
            ComboManager.instance.audioController.Play(AudioController.SfxType.Selection);
        }

        #endregion PUBLIC FUNCTIONS

    }

}
