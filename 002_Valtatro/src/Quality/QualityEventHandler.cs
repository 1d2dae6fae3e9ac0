namespace Quality
{
    /// <summary>
    /// Raised by QualityManager when the quality level is applied.
    /// </summary>
    public delegate void QualityEventHandler();
}
