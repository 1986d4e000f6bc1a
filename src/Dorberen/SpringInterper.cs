using UnityEngine;

namespace Dorberen
{
    /// <summary>
    /// Interper driven by a damped spring: it can overshoot its goal, and it settles exactly on it.
    /// </summary>
    public class SpringInterper : BaseInterper
    {
        [SerializeField]
        private float _stiffness = 150f;
        [SerializeField]
        private float _damping = 15f;
        /// <summary>
        /// Once both the distance to the goal and the speed fall below this, the value snaps to the goal.
        /// </summary>
        [SerializeField]
        private float _settleThreshold = 0.001f;

        private float _goal;
        private float _velocity;

        private void Update()
        {
            if (this._velocity == 0f && this.value == this._goal)
            {
                return;
            }

            float acceleration = this._stiffness * (this._goal - this.value) - this._damping * this._velocity;
            this._velocity += acceleration * Time.deltaTime;
            float next = this.value + this._velocity * Time.deltaTime;

            if (Mathf.Abs(this._goal - next) < this._settleThreshold && Mathf.Abs(this._velocity) < this._settleThreshold)
            {
                next = this._goal;
                this._velocity = 0f;
            }

            this._SetValue(next);
        }

        public override void SetGoal(float goal, bool instant)
        {
            this._goal = goal;

            if (instant)
            {
                this._velocity = 0f;
                this._SetValue(goal);
            }
        }

        /// <summary>
        /// Pushes the value away with extra speed; the spring brings it back to the goal.
        /// </summary>
        public void Nudge(float amount)
        {
            this._velocity += amount;
        }

        /// <summary>
        /// Visible is a goal of 0 and hidden a goal of 1.
        /// </summary>
        public void SetVisible(bool isVisible, bool instant)
        {
            this.SetGoal(isVisible ? 0f : 1f, instant);
        }
    }
}
