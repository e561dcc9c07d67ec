/*
 * Shuffles an array in place (Fisher–Yates): walking from the end, each slot swaps with a random
 * index 0..n, since Unity's integer Range excludes its maximum.
 */
using System;
using UnityEngine;

namespace Wellano
{
    public static class ArrayHelper
    {
        public static void Shuffle<T>(T[] ary)
        {
            var n = ary.Length;
            while (n > 1)
            {
                n--;
                int k = UnityEngine.Random.Range(0, n + 1);
                T tmp = ary[k];
                ary[k] = ary[n];
                ary[n] = tmp;
            }
        }
    }
}
