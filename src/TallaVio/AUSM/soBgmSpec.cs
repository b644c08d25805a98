/*
 * Resource asset listing BGM specs; entry i serves id i + 1.
 */
using UnityEngine;

namespace TallaVio.AUSM
{
    public class soBgmSpec : ScriptableObject
    {
        public cBgmSpec[] spec;
    }
}
