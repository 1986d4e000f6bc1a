/*
 * Each frame moves the raw image's UV rect by speed times frame time, so its texture appears to
 * slide; SetSpeed changes the rate.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dorberen
{

    /// <summary>
    /// Scrolls a raw image's texture coordinates at a steady speed.
    /// </summary>
    public class UvScrollerUi : MonoBehaviour
    {

        #region VARIABLES

        [SerializeField]
        private RawImage _rawImageUi = null;
        /// <summary>
        /// Not serialized: starts at one UV unit per second on each axis until SetSpeed is called.
        /// </summary>
        private Vector2 _speed = Vector2.one;

        #endregion VARIABLES



        #region UNITY FUNCTIONS

        private void Update()
        {
            Rect uvRect = _rawImageUi.uvRect;
            uvRect.position += _speed * Time.deltaTime;
            _rawImageUi.uvRect = uvRect;
        }

        #endregion UNITY FUNCTIONS



        #region PUBLIC FUNCTIONS

        public void SetSpeed(Vector2 speed)
        {
            _speed = speed;
        }

        #endregion PUBLIC FUNCTIONS

    }

}
