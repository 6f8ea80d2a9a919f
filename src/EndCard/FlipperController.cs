/*
 * Splits a number into decimal digits and right-aligns them across a row of NumberFlipper digits.
 * EndCardMain keeps the returned controller as its current counter.
 */
using UnityEngine;
using System.Collections.Generic;

namespace EndCard
{
    public class FlipperController : MonoBehaviour
    {
        [SerializeField] private NumberFlipper[] flippers;
        private bool[] passedSkips;
        public FlipperController DisplayNumber(int n)
        {
            List<int> digits = new List<int>();
            passedSkips = new bool[flippers.Length];

            // With four flippers, 305 gives the digits 3, 0, 5 and an offset of 1. Flippers 1 and
            // 3 count to 3 and 5, while zero digits and unused leading flippers stay still, and 0
            // animates nothing.
            for (; n > 0; n /= 10)
            {
                digits.Add(n % 10);
            }

            digits.Reverse();
            int offset = flippers.Length - digits.Count;

            for (int i = 0; i < flippers.Length; i++)
            {
                if (i < digits.Count && digits[i] > 0)
                    flippers[i+offset].DisplayNumber(digits[i]);
            }
            
            return this;
        }

        /// <summary>
        /// Snaps every flipper to its final digit. The result compares passedSkips' length with the
        /// flipper count, so it is true once DisplayNumber has sized the array.
        /// </summary>
        public bool DisplayNumberSkip()
        {
            for (int i = 0; i < flippers.Length; i++)
            {
                passedSkips[i] = flippers[i].DisplayNumberSkipAnimation();
            }

            return passedSkips.Length == flippers.Length;
        }
    }
}
