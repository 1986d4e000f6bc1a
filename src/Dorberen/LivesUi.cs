using UnityEngine;

namespace Dorberen
{

    /// <summary>
    /// Row of life icons: one shown per life at the start, and one kept full per life left.
    /// </summary>
    public class LivesUi : MonoBehaviour
    {

        #region VARIABLES

        /// <summary>
        /// The icons; each one is shown while its index is below the life count.
        /// </summary>
        [SerializeField]
        private GameObject[] _iconEnableHandles = null;
        /// <summary>
        /// The full part of each icon, on while that life is left.
        /// </summary>
        [SerializeField]
        private GameObject[] _fullEnableHandles = null;

        [SerializeField]
        private AnimateFlashBase _flash = null;

        #endregion VARIABLES



        #region PUBLIC FUNCTIONS

        /// <summary>
        /// Shows that many icons, all full; -1 (no fail state) shows none.
        /// </summary>
        public void Reset(int count)
        {
            for (int i=0; i<_iconEnableHandles.Length; i++)
            {
                _iconEnableHandles[i].SetActive(i < count);
            }

            SetAmount(count, true);
        }

        /// <summary>
        /// Keeps that many icons full; a change that is not instant flashes the row.
        /// </summary>
        public void SetAmount(int count, bool instant)
        {
            for (int i=0; i<_fullEnableHandles.Length; i++)
            {
                _fullEnableHandles[i].SetActive(i < count);
            }

            if (!instant)
            {
                _flash.Flash();
            }
        }

        #endregion PUBLIC FUNCTIONS

    }

}
