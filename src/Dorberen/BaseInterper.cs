using UnityEngine;

namespace Dorberen
{
    /// <summary>
    /// Moves a value toward a goal over time and reports each change, so other scripts can drive animations from it.
    /// </summary>
    public abstract class BaseInterper : MonoBehaviour
    {
        public delegate void InterpHandler(float interpValue);
        public event InterpHandler OnInterpUpdated = (float a) => {};

        private float _value;

        public float value
        {
            get { return this._value; }
        }

        public abstract void SetGoal(float goal, bool instant);

        protected void _SetValue(float value)
        {
            this._value = value;
            this.OnInterpUpdated(value);
        }
    }
}
