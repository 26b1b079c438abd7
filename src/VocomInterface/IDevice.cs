namespace VocomInterface
{
    /// <summary>
    /// Marks the model of one interface unit.
    /// </summary>
    public interface IDevice
    {
    }
}
