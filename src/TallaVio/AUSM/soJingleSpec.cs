/*
 * Resource asset listing jingle specs; entry i serves id i + 1.
 */
using UnityEngine;

namespace TallaVio.AUSM
{
    public class soJingleSpec : ScriptableObject
    {
        public cJingleSpec[] spec;
    }
}
