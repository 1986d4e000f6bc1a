/*
 * Shows AnimateFlashBase's flash on one UI graphic by changing only its alpha.
 */
using UnityEngine;
using UnityEngine.UI;

// Supports various flavors of animators.
namespace Dorberen
{
    public class AnimateFlashUI : AnimateFlashBase
    {
        public Graphic flashGraphicUI;

        protected override void _ApplyAlpha(float alpha)
        {
            // Color is a struct, so it is copied, edited and assigned back.
            Color color = this.flashGraphicUI.color;
            color.a = alpha;
            this.flashGraphicUI.color = color;
        }
    }
}
