/*
 * Holds the shared sprite arrays that each NumberFlipper copies at startup.
 */
using UnityEngine;

namespace EndCard
{
    public class FlipperComponents : MonoBehaviour
    {
        public Sprite[] numbers, flipperSprites, oldNumberMaskSprites, newNumberMaskSprites;
    }
}
