/*
 * Resource asset listing SE specs; entry i serves ids from (i + 1) * 100 + 1.
 */
using UnityEngine;

namespace TallaVio.AUSM
{
    public class soSeSpec : ScriptableObject
    {
        public cSeSpec[] spec;
    }
}
