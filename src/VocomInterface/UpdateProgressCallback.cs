namespace VocomInterface
{
    /// <summary>
    /// Receives one progress text of a firmware update; returns false when the text could not be taken.
    /// </summary>
    public delegate bool UpdateProgressCallback(string text);
}
