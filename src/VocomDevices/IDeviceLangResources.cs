/*
 * Declares nine read-only strings: three variant namings, two tool tips, three pairing texts and a
 * message for when no device is available.
 */
namespace VocomDevices
{
    public interface IDeviceLangResources
    {
        string Variant1Naming { get; }

        string Variant2Naming { get; }
        
        string Variant3Naming { get; }

        string ToolTipDeviceConnection { get; }

        string ToolTipDeviceState { get; }

        string PairingNotInfo { get; }

        string Paired { get; }

        string PairingIsOtherInfo { get; }
            
        string MsgNoDeviceAvailable { get; }
    }
}
