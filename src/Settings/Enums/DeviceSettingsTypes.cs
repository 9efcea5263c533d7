/*
 * Categories of device settings and of channel settings, which the settings facade, director and
 * manager take as HashSets.
 */
using System.Text;

namespace JALTEVIK.BusinessLogic.Settings.Enums
{
    public enum DeviceSettingsType
    {
        Common = 1,
        Network = 2,
        Archive = 8,
        DateTimeDstNtp = 16,
        Maintainance = 32,
        Connections = 64
    }

    public enum ChannelSettingsType
    {
        Encoder = 0,
        WaterMark = 1,
        Masking = 2
    }

}
