/*
 * Unity component holding a single public integer.
 */
using UnityEngine;

namespace Zalnovan
{
    public class HorseTouch : MonoBehaviour
    {
        /// <summary>
        /// Starts at -1 unless set in the Inspector or by code.
        /// </summary>
        public int hoof = -1;
    }
}
