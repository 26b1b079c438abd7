namespace VocomInterface
{
    using VocomInterface.Data;

    /// <summary>
    /// The end point through which the config DLL addresses one interface unit.
    /// </summary>
    public class ConnectionItem
    {
        /// <summary>
        /// Serial number of the addressed unit.
        /// </summary>
        public string SerialNumber { get; private set; }

        public ConnectionItem(Multicast multicast)
        {
            Update(multicast);
        }

        /// <summary>
        /// Takes the address of a newer list entry of the unit.
        /// </summary>
        public void Update(Multicast multicast)
        {
            SerialNumber = multicast.SerialNumber;
        }
    }
}
