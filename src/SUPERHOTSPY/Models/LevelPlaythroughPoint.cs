namespace SUPERHOTSPY.Models
{
    /// <summary>
    /// One attempt at a level, as sent in the LevelPlaythrough analytics event.
    /// </summary>
    public class LevelPlaythroughPoint
    {
        public float AttemptGametime { get; set; }
        public float AttemptRealtime { get; set; }
        public int AttemptNumber { get; set; }
        public bool AttemptSuccessful { get; set; }
        public float FPSAverage { get; set; }
        public bool FinishedBefore { get; set; }
        public string LevelName { get; set; }
    }
}
