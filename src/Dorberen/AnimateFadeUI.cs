/*
 * Drives a CanvasGroup from the fade base class. Each alpha is written to the group. At zero alpha
 * the group's GameObject can be deactivated, and interaction and raycast blocking are turned off.
 * Once alpha is positive again, they return to the values captured in Awake.
 */
using UnityEngine;

// Supports various flavors of animators.
namespace Dorberen
{
    public class AnimateFadeUI : AnimateFade
    {
        public CanvasGroup fadeGroup;

        private GameObject _fadeGroupEnableHandle;
        private bool _interactive;
        private bool _blocksRaycasts;

        protected override void _OnAwake()
        {
            base._OnAwake();

            if (this.fadeGroup != null)
            {
                this._fadeGroupEnableHandle = this.fadeGroup.gameObject;
                // These are read once from the group's starting state, so a fade that drops them
                // at zero alpha can restore them later.
                this._interactive = this.fadeGroup.interactable;
                this._blocksRaycasts = this.fadeGroup.blocksRaycasts;
            }
        }

        protected override void _ApplyAlpha(float alpha)
        {
            this.fadeGroup.alpha = alpha;

            if (this._disableIfInvisible && this._fadeGroupEnableHandle != null)
            {
                this._fadeGroupEnableHandle.SetActive(alpha > 0f);
            }

            bool shouldBeActive = alpha > 0f;
            this.fadeGroup.interactable = (shouldBeActive && this._interactive);
            this.fadeGroup.blocksRaycasts = (shouldBeActive && this._blocksRaycasts);
        }
    }
}
