// Stand-in for the outside Low Poly Fence Pack's door controller: a small replacement written from
// its one caller, DoorToggle.
namespace GarnoLio.LowPolyFencePack
{
    using UnityEngine;

    /// <summary>
    /// Swings the door about its hinge's y axis: open to a set angle, or shut.
    /// </summary>
    public class DoorController : MonoBehaviour
    {
        [SerializeField]
        private Transform hinge;
        [SerializeField]
        private float openAngle = 90f;

        private bool isOpen;

        public void ToggleDoor()
        {
            this.isOpen = !this.isOpen;
            this.hinge.localEulerAngles = new Vector3(0f, this.isOpen ? this.openAngle : 0f, 0f);
        }
    }
}
