/*
 * Animates a window rectangle between a "show" rect and a "hide" rect in step with an interper,
 * and fades icon, scrim and status groups along their own curves. SetShowScale measures both rects
 * in the animated handle's parent space and sets the icon sprite; OnInterp, subscribed in Start,
 * maps each interp value onto position, size and the three alphas.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dorberen {
    public class WindowBackground : MonoBehaviour
    {

        #region VARIABLES

        [SerializeField]
        private RectTransform _animHandle = null;
        [SerializeField]
        private Image _iconSprite = null;

        [SerializeField]
        private CanvasGroup _iconFadeGroup = null;
        [SerializeField]
        private AnimationCurve _iconFadeCurve = null;

        [SerializeField]
        private CanvasGroup _scrimFadeGroup = null;
        [SerializeField]
        private AnimationCurve _scrimFadeCurve = null;

        [SerializeField]
        private CanvasGroup _statusFadeGroup = null;
        [SerializeField]
        private AnimationCurve _statusFadeCurve = null;

        [SerializeField]
        private RectTransform _hideScaleReference = null;
        [SerializeField]
        private BaseInterper _interper = null;

        /// <summary>
        /// Reused buffer for GetWorldCorners, which fills four corners in the order bottom-left,
        /// top-left, top-right, bottom-right.
        /// </summary>
        private Vector3[] _corners = new Vector3[4];
        /// <summary>
        /// Until SetShowScale runs, both rects are zero-sized at the origin.
        /// </summary>
        private Rect _hideRect;
        private Rect _showRect;

        #endregion VARIABLES



        #region UNITY FUNCTIONS

        // Start is called before the first frame update
        void Start()
        {
            _interper.OnInterpUpdated += OnInterp;

            // Applies the interper's current value right away, so the layout matches before its
            // first update.
            OnInterp(_interper.value);
        }

        #endregion UNITY FUNCTIONS



        #region PRIVATE FUNCTIONS

        /// <summary>
        /// Builds a rect centered on the reference: corners 0 and 2 (bottom-left and top-right) are
        /// taken into _animHandle's parent space. Corners at (-50, -20) and (50, 20) give a size of
        /// (100, 40) and a position of (0, 0).
        /// </summary>
        private Rect GenerateRect(RectTransform transform)
        {
            Rect result = default(Rect);

            transform.GetWorldCorners(_corners);
            // Draws the rect's diagonal in the Scene view for 5 seconds.
            Debug.DrawLine(_corners[2], _corners[0], Color.white, 5f);

            Vector2 max = _animHandle.parent.InverseTransformPoint(_corners[2]);
            Vector2 min = _animHandle.parent.InverseTransformPoint(_corners[0]);
            result.size = max - min;
            result.position = min + result.size * 0.5f;

            return result;
        }

        /// <summary>
        /// Interp 0 places the handle on the show rect and 1 on the hide rect; Vector2.Lerp clamps,
        /// so values outside 0..1 stop at those rects.
        /// </summary>
        private void OnInterp(float interpValue)
        {
            _animHandle.localPosition = Vector2.Lerp(_showRect.position, _hideRect.position, interpValue);
            _animHandle.sizeDelta = Vector2.Lerp(_showRect.size, _hideRect.size, interpValue);

            float iconAlpha = UtilsMath.EvaluateCurve(interpValue, _iconFadeCurve);
            SetAlpha(_iconFadeGroup, iconAlpha);

            float scrimAlpha = UtilsMath.EvaluateCurve(interpValue, _scrimFadeCurve);
            SetAlpha(_scrimFadeGroup, scrimAlpha);

            float statusAlpha = UtilsMath.EvaluateCurve(interpValue, _statusFadeCurve);
            SetAlpha(_statusFadeGroup, statusAlpha);
        }

        /// <summary>
        /// Turns the group's object off at zero alpha and back on above zero, so fully faded groups
        /// are not drawn.
        /// </summary>
        private void SetAlpha(CanvasGroup group, float alpha)
        {
            group.alpha = alpha;
            group.gameObject.SetActive(alpha > 0f);
        }

        #endregion PRIVATE FUNCTIONS



        #region PUBLIC FUNCTIONS

        /// <summary>
        /// Must be called before animating, since both rects are measured from the references'
        /// current world positions at the time of the call.
        /// </summary>
        public void SetShowScale(RectTransform showReference, Sprite sprite)
        {
            _hideRect = GenerateRect(_hideScaleReference);

            _showRect = GenerateRect(showReference);

            _iconSprite.sprite = sprite;
        }

        #endregion PUBLIC FUNCTIONS

    }

}
