using UnityEngine;

namespace Dorberen
{
    /// <summary>
    /// Keeps one fire burning: spawns it at a random spawn point, and the next one each time a fire goes out.
    /// </summary>
    public class RandomSpawner : MonoBehaviour
    {
        [SerializeField]
        private GameObject _firePrefab;
        [SerializeField]
        private Transform[] _spawnPoints;

        void Start()
        {
            Spawn();
        }

        /// <summary>
        /// Told by a fire that it went out.
        /// </summary>
        public void FireOut()
        {
            Spawn();
        }

        private void Spawn()
        {
            Transform spawnPoint = _spawnPoints[Random.Range(0, _spawnPoints.Length)];
            GameObject fire = Instantiate(_firePrefab);
            fire.transform.position = spawnPoint.position;
        }
    }
}
