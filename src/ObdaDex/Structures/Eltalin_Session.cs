/*
 * Holds the session's identifiers and start data as serializable fields. The constructor sets only
 * the start values, and no method here writes EndTimeStamp or SessionDuration. Until they are
 * assigned from outside the class, they stay null and 0.
 */
namespace ObdaDex.Structures
{
    using System;
    using UnityEngine;

    /// <summary>
    /// General session information; the core completes it with the end time and duration at submit.
    /// </summary>
    [Serializable]
    internal class Eltalin_Session
    {
        [SerializeField]
        internal string BuildID;

        [SerializeField]
        internal string EltalinID;

        [SerializeField]
        internal int Retention;

        [SerializeField]
        internal string StartTimeStamp;

        [SerializeField]
        internal string EndTimeStamp;

        [SerializeField]
        internal double SessionDuration;

        [SerializeField]
        internal bool Completed;

        internal Eltalin_Session(string aBuildID, string aTimeStamp, bool aCompleted, string anEltalinID, int aRetention)
        {
            BuildID = aBuildID;
            StartTimeStamp = aTimeStamp;
            // Completed is taken as passed in, and nothing in this class changes it later.
            Completed = aCompleted;
            EltalinID = anEltalinID;
            Retention = aRetention;
        }
    }
}
