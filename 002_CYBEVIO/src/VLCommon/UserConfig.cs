using System;

namespace VL.Common
{
    /// <summary>
    /// The user's settings. The VR device is the VL_VR_DEVICE setting (E_HTC or E_P69G).
    /// </summary>
    public class UserConfig
    {
        public enum VRDevice
        {
            E_NONE,
            E_HTC,
            E_P69G,
        }

        public static readonly UserConfig Instance = new UserConfig();

        public VRDevice Device;

        private UserConfig()
        {
            Enum.TryParse(Environment.GetEnvironmentVariable("VL_VR_DEVICE"), out Device);
        }

        public VRDevice GetDevice()
        {
            return Device;
        }
    }
}
