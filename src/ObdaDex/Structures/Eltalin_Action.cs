/*
 * A serializable record of one named action. It holds the action's category, scene, related moment
 * IDs, player position, session-relative time and a UTC timestamp, plus a new GUID generated in
 * the constructor.
 */
namespace ObdaDex.Structures
{
    using System;
    using UnityEngine;

    [Serializable]
    class Eltalin_Action
    {
        [SerializeField]
        internal string ActionName;

        [SerializeField]
        internal string SessionID;

        [SerializeField]
        internal string ActionID;

        [SerializeField]
        internal string Category;

        [SerializeField]
        internal string TimeStamp;

        [SerializeField]
        internal double SessionTimestamp;

        [SerializeField]
        internal string[] MomentIDs;

        [SerializeField]
        internal string SceneName;

        [SerializeField]
        internal Eltalin_Vector3 PlayerPos;

        [SerializeField]
        internal int DocumentVersion;

        /// <summary>
        /// SessionTimestamp is rounded to two decimals, so 12.3456 becomes 12.35. MomentIDs keeps
        /// the same array reference the caller passed in, so later changes to that array show in
        /// this record.
        /// </summary>
        internal Eltalin_Action(string _actionName, string _anSessionID, string _actionCategory, 
            string _currentScene, string[] _momentID, Vector3 _aPos, float _sessionTimestamp)
        {
            ActionID = System.Guid.NewGuid().ToString();
            SessionID = _anSessionID;
            SessionTimestamp = Math.Round(_sessionTimestamp, 2);
            TimeStamp = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fffK");
            ActionName = _actionName;
            Category = _actionCategory;
            MomentIDs = _momentID;
            SceneName = _currentScene;
            PlayerPos = new Eltalin_Vector3(_aPos,3);
            DocumentVersion = 1;
        }
    }
}
