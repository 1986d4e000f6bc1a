using System.Collections;
using UnityEngine;

// Supports various flavors of animators.
namespace Dorberen
{
    /// <summary>
    /// Base class for animating the visibility of recipients. Several events are available for different scenarios.
    /// </summary>
    public abstract class AnimateFade: MonoBehaviour
    {
        /// <summary>
        /// Invoked during an interp of the components, can be used to drive arbitrary things during an interp.
        /// </summary>
        /// <param name="interpValue"></param>
        public delegate void InterpHandler(float interpValue);
        /// <summary>
        /// Empty default handlers let the events be raised without null checks.
        /// </summary>
        public event InterpHandler OnInterp = (float a) => {};

        /// <summary>
        /// Invoked after an interp ends. Can be used to activate/deactivate things in response to the interp.
        /// </summary>
        public delegate void TransitionCompleteHandler();
        public event TransitionCompleteHandler OnTransitionComplete = () => {};

        private Vector3 _originalScale = Vector3.one;
        public Transform scaleHandle;
        public float fadeDuration = 1f;

        [SerializeField]
        private float _maxAlpha = 1f;
        public float fadeInScale = 0.5f;
        public float fadeOutScale = 1.5f;
        public bool hideOnStart;
        private int _fadeDirection;
        [SerializeField]
        protected bool _disableIfInvisible = true;
        public AnimationCurve fadeCurve;

        private Coroutine _activeRoutine;
        private bool _isAnimatingLocal;
        private bool _inited;

        // the renderable visibility is treated separately from whether or not the effect is active and/or animating
        public bool isVisible
        {
            // Counts as visible while any fade runs, including a fade out.
            get { return this._fadeDirection > 0 || this._activeRoutine != null; }
        }

        public bool isAnimating
        {
            get { return this._activeRoutine != null || this._isAnimatingLocal; }
        }

        private void Awake()
        {
            this._OnAwake();
        }

        protected virtual void _OnAwake()
        {
            if (this.scaleHandle)
            {
                this._originalScale = this.scaleHandle.localScale;
            }
        }

        private void Start()
        {
            // start hidden if specified
            if (this.hideOnStart && this._inited == false)
            {
                this.SetVisible(false, true);
            }
        }

        /// <summary>
        /// Explicitly sets visibility of the associated transform and recipients.
        /// </summary>
        /// <param name="isVisible">Whether or not the renderable should be visible.</param>
        /// <param name="instant">When true, the interp is applied immediately without animating.</param>
        public void SetVisible(bool isVisible, bool instant = false)
        {
            this._inited = true;

            // Coroutines cannot start on inactive objects, so changes here are applied instantly.
            if (this.gameObject.activeInHierarchy == false)
            {
                instant = true;
            }

            int direction = isVisible ? 1 : -1;

            if (instant)
            {
                if (this._activeRoutine != null)
                {
                    this.StopCoroutine(this._activeRoutine);
                    this._activeRoutine = null;
                    this._isAnimatingLocal = false;
                }

                this._fadeDirection = direction;
                this._SetInterp(this._GetGoalInterp());
                // Completion is reported for instant changes too.
                this.OnTransitionComplete();
            }
            else if (direction != this._fadeDirection)
            {
                this._fadeDirection = direction;

                if (this._activeRoutine == null)
                {
                    this._activeRoutine = this.StartCoroutine(this._FadeAnimated());
                }
            }
        }

        protected abstract void _ApplyAlpha(float alpha);

        private IEnumerator _FadeAnimated()
        {
            this._isAnimatingLocal = true;

            float fadeT = 0f;
            // A fade out runs time backwards from fadeDuration to 0.
            if (this._fadeDirection < 0)
            {
                fadeT = this.fadeDuration;
            }
            // The loop ends once time leaves 0 to fadeDuration. Example: a duration of 1 at 0.02 s
            // per frame takes about 50 frames.
            while (fadeT >= 0f && fadeT <= this.fadeDuration)
            {
                float interp = Mathf.Clamp01(fadeT / this.fadeDuration);
                this._SetInterp(interp);
                yield return null;
                fadeT += Time.deltaTime * this._fadeDirection;
            }

            // Snaps to exactly 0 or 1, since the last step overshoots the range.
            this._SetInterp(this._GetGoalInterp());

            this._activeRoutine = null;
            this._isAnimatingLocal = false;
            this.OnTransitionComplete();
        }

        private float _GetGoalInterp()
        {
            return (this._fadeDirection > 0) ? 1 : 0;
        }

        private void _SetInterp(float interp)
        {
            // apply warping, if any
            float warpedInterp = UtilsMath.EvaluateCurve(interp, this.fadeCurve);

            // apply alpha
            float opacity = Mathf.Lerp(0f, this._maxAlpha, warpedInterp);
            this._ApplyAlpha(opacity);

            // apply scale, if any
            if (this.scaleHandle)
            {
                // With a linear curve and the defaults 0.5 and 1.5, a fade in grows from 0.5 to 1.
                // A fade out shrinks back toward 1.5, reaching 1.25 at interp 0.5.
                float scaleFactor = Mathf.Lerp((this._fadeDirection > 0) ? this.fadeInScale : this.fadeOutScale, 1f, warpedInterp);
                this.scaleHandle.localScale = this._originalScale * scaleFactor;
            }

            // Listeners get the raw value, not the curve-warped one.
            this.OnInterp(interp);
        }

        /// <summary>
        /// Disabling mid-fade snaps to the goal and still reports completion, so listeners are not
        /// left waiting.
        /// </summary>
        private void OnDisable()
        {
            if (this._activeRoutine != null)
            {
                this.StopCoroutine(this._activeRoutine);
                this._activeRoutine = null;
                this._isAnimatingLocal = false;

                this._SetInterp(this._GetGoalInterp());
                this.OnTransitionComplete();
            }
        }
    }
}
