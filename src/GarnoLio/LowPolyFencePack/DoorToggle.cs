/*
 * Toggles the DoorController on the same GameObject when it is clicked. The controller is fetched
 * once in Awake, and RequireComponent makes sure it is present.
 */
namespace GarnoLio.LowPolyFencePack
{
    using UnityEngine;

    /// <summary>
    /// Toggle door for the door prefab.
    /// </summary>
    [RequireComponent(typeof(DoorController))]
    public class DoorToggle : MonoBehaviour
    {
        private DoorController doorController;

        private void Awake()
        {
            this.doorController = this.GetComponent<DoorController>();
        }

        private void OnMouseDown()
        {
            this.doorController.ToggleDoor();
        }
    }
}
