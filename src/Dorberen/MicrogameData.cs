using UnityEngine;

namespace Dorberen
{
    /// <summary>
    /// One student's microgame: who made it, its number, its preview, its scene for each difficulty and its optional prefab.
    /// </summary>
    [CreateAssetMenu(fileName = "Microgame", menuName = "Combo/Microgame", order = 10)]
    public class MicrogameData : ScriptableObject
    {
        [SerializeField]
        private string _studentName = string.Empty;
        [SerializeField]
        private int _microgameNumber;
        [SerializeField]
        private Sprite _previewSprite;
        /// <summary>
        /// One path per difficulty in Easy, Medium, Hard order; a shorter list repeats its last path.
        /// </summary>
        [SerializeField]
        private string[] _scenePaths = new string[0];
        [SerializeField]
        private GameObject _microgamePrefab;

        public string studentName
        {
            get { return this._studentName; }
        }

        public int microgameNumber
        {
            get { return this._microgameNumber; }
        }

        public Sprite previewSprite
        {
            get { return this._previewSprite; }
        }

        public bool isMicrogamePrefabSupported
        {
            get { return this._microgamePrefab != null; }
        }

        /// <summary>
        /// A game can be played once it names its student and has at least one scene.
        /// </summary>
        public bool isValid
        {
            get { return string.IsNullOrEmpty(this._studentName) == false && this._scenePaths.Length > 0; }
        }

        public string GetScenePath(MicrogameInstance.Difficulty difficulty)
        {
            int index = Mathf.Min((int)difficulty, this._scenePaths.Length - 1);
            return this._scenePaths[index];
        }
    }
}
