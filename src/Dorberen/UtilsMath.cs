using System.Collections.Generic;
using UnityEngine;

namespace Dorberen
{
    /// <summary>
    /// Small math helpers shared by the show's scripts.
    /// </summary>
    public static class UtilsMath
    {
        /// <summary>
        /// Warps t through the curve; a missing or empty curve leaves t as it is.
        /// </summary>
        public static float EvaluateCurve(float t, AnimationCurve curve)
        {
            if (curve == null || curve.length == 0)
            {
                return t;
            }

            return curve.Evaluate(t);
        }

        /// <summary>
        /// The number of members of an enum.
        /// </summary>
        public static int Size<T>() where T : System.Enum
        {
            return System.Enum.GetValues(typeof(T)).Length;
        }

        /// <summary>
        /// Shuffles the list in place (Fisher-Yates) with Unity's Random.
        /// </summary>
        public static void Shuffle<T>(List<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                T swap = list[i];
                list[i] = list[j];
                list[j] = swap;
            }
        }

        /// <summary>
        /// Modulo that never goes negative, e.g. Mod(-4, 12) is 8.
        /// </summary>
        public static int Mod(int a, int n)
        {
            return ((a % n) + n) % n;
        }
    }
}
