/*
 * Declares read-only device management data, such as the connection end point, reboot and
 * hysteresis state and a status task. Only LastTimeSync and IsRedWpa2Checked can also be set.
 */
namespace VocomDevices
{
    using System;
    using System.Threading.Tasks;
    using VocomInterface;
    using VocomInterface.Data;

    public interface IDeviceManagementInt
    {
        ConnectionItem EndPoint { get; }
        
        long ValidTime { get; }
        
        Device.RebootTypeEnum RebootState { get; }
        
        bool IsTransient { get; }
        
        Task GetDeviceStatusTask { get; }

        DateTime LastTimeSync { get; set; }
        
        State HysteresisState { get; }
        
        long HysteresisTime { get; }

        char HardwareRevisionProduct { get; }
        
        bool IsRedOnlyWpa2Supported { get; }
        
        bool IsRedWpa2Checked { get; set; }
    }
}
