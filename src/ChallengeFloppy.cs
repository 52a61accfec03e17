using UnityEngine;

/// <summary>
/// Marks a floppy that starts a challenge when it is loaded into the disk drive.
/// </summary>
public class ChallengeFloppy : MonoBehaviour
{
    /// <summary>
    /// Name of the challenge, as ChallengeManager.GetChallengeByName knows it.
    /// </summary>
    public string Challenge;
}
