/*
 * Counts water-tagged trigger hits on a fire, playing an extinguish sound for each; once it has
 * taken more than ten, it tells the scene's RandomSpawner and destroys the fire.
 */
using UnityEngine;

namespace Dorberen
{
    public class FireCollidar : MonoBehaviour
    {
        public float TouchTimes = 0;
        public AudioSource FlameSound;
        public AudioSource FlameExSound;

        void OnTriggerEnter(Collider collision)
        {
            if (collision.gameObject.tag == "Water")
            {
                FlameExSound.Play();
                TouchTimes = TouchTimes + 1;
                Debug.Log("hit");
                Debug.Log(TouchTimes);
            }
            else
            {
                // Any contact that is not tagged as water cuts the extinguish sound off.
                FlameExSound.Stop();
            }
        }

        void Start()
        {
            FlameSound.Play();
        }

        // Update is called once per frame
        void Update()
        {
            // The test is strictly greater than ten, so the eleventh water hit ends the fire.
            if (TouchTimes > 10f)
            {
                RandomSpawner rnd = FindObjectOfType<RandomSpawner>();
                if (rnd != null)
                {
                    rnd.FireOut();
                }

                Destroy(this.gameObject);
            }
        }
    }
}
