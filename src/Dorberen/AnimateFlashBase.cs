using System.Collections;
using UnityEngine;

// Supports various flavors of animators.
namespace Dorberen
{
    /// <summary>
    /// Base class for a flash: the alpha jumps up, then fades back to nothing over a duration.
    /// </summary>
    public abstract class AnimateFlashBase : MonoBehaviour
    {
        [SerializeField]
        private float _flashDuration = 0.5f;
        [SerializeField]
        private float _flashAlpha = 1f;

        private Coroutine _activeRoutine;

        /// <summary>
        /// Restarts the flash. Coroutines cannot start on inactive objects, so there it ends at once.
        /// </summary>
        public void Flash()
        {
            if (this._activeRoutine != null)
            {
                this.StopCoroutine(this._activeRoutine);
                this._activeRoutine = null;
            }

            if (this.gameObject.activeInHierarchy)
            {
                this._activeRoutine = this.StartCoroutine(this._FlashAnimated());
            }
            else
            {
                this._ApplyAlpha(0f);
            }
        }

        protected abstract void _ApplyAlpha(float alpha);

        private IEnumerator _FlashAnimated()
        {
            for (float flashT = 0f; flashT < this._flashDuration; flashT += Time.deltaTime)
            {
                this._ApplyAlpha(Mathf.Lerp(this._flashAlpha, 0f, flashT / this._flashDuration));
                yield return null;
            }

            this._ApplyAlpha(0f);
            this._activeRoutine = null;
        }
    }
}
