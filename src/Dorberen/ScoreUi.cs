/*
 * Displays the running score on several text labels and, on good results, pops a random callout
 * message, nudges a scale spring and flashes. Awake must build the message pools before SetScore
 * runs. Reaching _gooderThrehold switches to the larger pool, and Reset clears the callout and
 * snaps the scale back.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Dorberen
{

    public class ScoreUi : MonoBehaviour
    {

        #region VARIABLES

        [SerializeField]
        private TextMeshProUGUI[] _amountTextUis = null;

        [SerializeField]
        private CalloutBubbleUi _calloutUi = null;

        [SerializeField]
        private string[] _statusMessagesGood = null;
        /// <summary>
        /// Message pools built in Awake: below the threshold only the good messages are drawn, at
        /// or above it both arrays together are drawn.
        /// </summary>
        private List<string> _statusMessagesToGood = new List<string>();

        [SerializeField]
        private string[] _statusMessagesGooder = null;
        private List<string> _statusMessagesToGooder = new List<string>();

        [SerializeField]
        private int _gooderThrehold = 3;

        [SerializeField]
        private SpringInterper _scaleInterper = null;
        [SerializeField]
        private Transform _scaleHandle = null;
        [SerializeField]
        private float _scaleFactor = 1.1f;
        [SerializeField]
        private float _scaleNudge = 1f;
        private Vector3 _originalScale = Vector3.zero;

        [SerializeField]
        private AnimateFlashBase _flash = null;

        #endregion VARIABLES



        #region UNITY FUNCTIONS

        private void Awake()
        {
            _scaleInterper.OnInterpUpdated += OnScaleInterp;
            // Taken once in Awake; OnScaleInterp always scales relative to this size.
            _originalScale = _scaleHandle.localScale;

            _statusMessagesToGood.AddRange(_statusMessagesGood);

            _statusMessagesToGooder.AddRange(_statusMessagesGood); // deliberate double
            _statusMessagesToGooder.AddRange(_statusMessagesGooder);
        }

        #endregion UNITY FUNCTIONS



        #region PUBLIC FUNCTIONS

        public void Reset()
        {
            SetScore(0, false);

            SetStatus(string.Empty);
        }

        /// <summary>
        /// Formats with at least two digits (7 becomes "07", 123 stays "123"). A status message is
        /// chosen only when isGood is true; otherwise the current callout is left as is.
        /// </summary>
        public void SetScore(int amount, bool isGood)
        {
            string text = string.Format("{0:00}", amount);

            for (int i=0; i<_amountTextUis.Length; i++)
            {
                _amountTextUis[i].text = text;
            }

            List<string> list = null;
            if (isGood)
            {
                list = _statusMessagesToGood;
                // With a threshold of 3, amounts of 3 or more draw from the combined pool.
                if (amount >= _gooderThrehold)
                {
                    list = _statusMessagesToGooder;
                }
            }
            // An empty pool, or a non-good result, leaves the status untouched.
            if ((list != null) && (list.Count > 0))
            {
                int randomIndex = Random.Range(0, list.Count);
                SetStatus(list[randomIndex]);
            }
        }

        #endregion PUBLIC FUNCTIONS



        #region PRIVATE FUNCTIONS

        /// <summary>
        /// A non-empty message shows the callout, nudges the scale spring and flashes; an empty or
        /// null message hides the callout and snaps the spring to 0 immediately.
        /// </summary>
        private void SetStatus(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                _calloutUi.Show(message);

                _scaleInterper.Nudge(_scaleNudge);

                _flash.Flash();
            }
            else
            {
                _calloutUi.Hide();

                _scaleInterper.SetGoal(0f, true);
            }
        }

        private void OnScaleInterp(float interpValue)
        {
            // Interp 0 gives the original size and 1 gives _scaleFactor times it (1.1x by
            // default); the unclamped lerp lets spring values past 1 grow the handle further.
            float t = Mathf.LerpUnclamped(1f, _scaleFactor, interpValue);
            _scaleHandle.localScale = _originalScale * t;
        }

        #endregion PRIVATE FUNCTIONS

    }

}
