using System.Collections.Generic;
using UnityEngine;

namespace Dorberen
{
    /// <summary>
    /// Holds meta-information needed to find the scene and assets associated with every microgame. Used by the sequencer to load and play microgames at random.
    /// </summary>
    [CreateAssetMenu(fileName = "Dictionary", menuName = "Combo/Dictionary", order = 20)]
    public class MicrogameDictionary : ScriptableObject
    {
        [SerializeField]
        private MicrogameData[] _microgameDatas;

        /// <summary>
        /// Retrieves all microgame data supplied by all students.
        /// </summary>
        /// <remarks>
        /// Check the `isValid` field on every element of the array, and only play the minigames that are valid.
        /// </remarks>
        public MicrogameData[] microgameDatas
        {
            get { return this._microgameDatas; }
        }

        /// <summary>
        /// Fills out the referenced collection with game data entries from the dictionary. Invalid entries are removed in the process.
        /// </summary>
        /// <param name="datas">The collection to be filled out and cleaned up.</param>
        /// <param name="studentName">Optional student name; when given, only that student's games are kept.</param>
        /// <param name="requireMicrogamePrefab">Whether or not to remove datasets that do not contain a microgame prefab.</param>
        /// <param name="requiredMicrogameIndex">Optional microgame number; when given, only games with that number are kept.</param>
        public void GetDatas(ref List<MicrogameData> datas, string studentName, bool requireMicrogamePrefab, int requiredMicrogameIndex)
        {
            // The caller's list is emptied first, so its earlier entries are replaced, not merged.
            datas.Clear();
            datas.AddRange(this._microgameDatas);

            // Each filter walks backwards so RemoveAt does not shift the indices still to be
            // visited.
            for (int i = datas.Count - 1; i >= 0; i--)
            {
                if (datas[i].isValid == false)
                {
                    datas.RemoveAt(i);
                }
            }

            if (requireMicrogamePrefab)
            {
                for (int i = datas.Count - 1; i >= 0; i--)
                {
                    if (datas[i].isMicrogamePrefabSupported == false)
                    {
                        datas.RemoveAt(i);
                    }
                }
            }

            // A null or empty name applies no student filter.
            if (string.IsNullOrEmpty(studentName) == false)
            {
                for (int i = datas.Count - 1; i >= 0; i--)
                {
                    if (studentName != datas[i].studentName)
                    {
                        datas.RemoveAt(i);
                    }
                }
            }

            // Any negative number, such as the settings default of -1, applies no microgame number
            // filter.
            if (requiredMicrogameIndex >= 0)
            {
                for (int i = datas.Count - 1; i >= 0; i--)
                {
                    if (requiredMicrogameIndex != datas[i].microgameNumber)
                    {
                        datas.RemoveAt(i);
                    }
                }
            }
        }
    }
}
