namespace VocomInterface.Builder.Config
{
    /// <summary>
    /// One channel-mapping section: the device number under which a unit, or a kind of unit, is reached.
    /// </summary>
    public class InitInformationItem
    {
        /// <summary>
        /// The device number of the section.
        /// </summary>
        public uint SectionID;

        /// <summary>
        /// Connection mode: USB, WIRELESS or AUTO.
        /// </summary>
        public string Mode = string.Empty;

        /// <summary>
        /// The mapped unit: a normalised serial number, or a special device parameter such as DONGLE.
        /// </summary>
        public string Object = string.Empty;

        /// <summary>
        /// Name of the mapping.
        /// </summary>
        public string Name = string.Empty;

        public override string ToString()
        {
            return $"SectionID: {SectionID}, Mode: {Mode}, Object: {Object}, Name: {Name}";
        }
    }
}
