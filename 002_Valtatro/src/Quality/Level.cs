namespace Quality
{
    /// <summary>
    /// Quality levels in ascending order. VeryLow..VeryHigh are the indices of Unity's quality
    /// settings; Auto asks for detection.
    /// </summary>
    public enum Level
    {
        Auto = -1,
        VeryLow = 0,
        Low = 1,
        Medium = 2,
        High = 3,
        VeryHigh = 4
    }
}
