/*
 * Declares what a device view reads: variant name, flags, four float readings, battery voltage,
 * tool-tip texts and an error flag. Only InUse can also be set.
 */
namespace VocomDevices
{
    public interface IDeviceGui
    {
        string VariantName { get; }

        bool IsStandard { get; }

        bool InUse { get; set; }

        bool IsPaired2 { get; }

        bool PairingEnabled { get; }

        bool EditRebootEnabled { get; }

        float Kl30V { get; }
        
        float Kl15V { get; }

        float OBD8V { get; }

        float DigIn3V { get; }

        float BatteryVoltage { get; }

        string ConnectionToolTip { get; }

        string StateToolTip { get; }

        string PairToolTip { get; }

        bool ErrorState { get; }
    }
}
