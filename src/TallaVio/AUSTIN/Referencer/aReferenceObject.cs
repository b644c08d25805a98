/*
 * Base for objects shared by several holders: addReference and release move a plain counter up or
 * down and return the new value. The counter starts at 0 and is not clamped. cWWW, for one, frees
 * its data when release returns 0 or less.
 */
using System;

namespace TallaVio.AUSTIN.Referencer
{
    [Serializable]
    public abstract class aReferenceObject : iReferenceObject
    {
        public aReferenceObject() : base()
        {
            m_ReferenceCount = 0;
        }


        public int referenceCount { get { return m_ReferenceCount; } }
        private int m_ReferenceCount;

        private string m_DetermineName = string.Empty;

        public virtual string determineName
        {
            get { return m_DetermineName; }
            set { m_DetermineName = value; }
        }

        public virtual int addReference()
        {
            m_ReferenceCount++;
            return m_ReferenceCount;
        }

        public virtual int release()
        {
            m_ReferenceCount--;
            return m_ReferenceCount;
        }
    }
}
