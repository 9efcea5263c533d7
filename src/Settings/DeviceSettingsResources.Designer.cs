using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace JALTEVIK.BusinessLogic.Settings
{
    /// <summary>
    ///     Strongly typed access to the localized device setting names.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class DeviceSettingsResources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal DeviceSettingsResources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new ResourceManager("JALTEVIK.BusinessLogic.Settings.DeviceSettingsResources",
                                                      typeof(DeviceSettingsResources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string DeviceSettings_DhcpFieldName
        {
            get { return ResourceManager.GetString("DeviceSettings_DhcpFieldName", resourceCulture); }
        }

        internal static string DeviceSettings_GatewayFieldName
        {
            get { return ResourceManager.GetString("DeviceSettings_GatewayFieldName", resourceCulture); }
        }

        internal static string DeviceSettings_HttpPortFieldName
        {
            get { return ResourceManager.GetString("DeviceSettings_HttpPortFieldName", resourceCulture); }
        }

        internal static string DeviceSettings_IpAddressFieldName
        {
            get { return ResourceManager.GetString("DeviceSettings_IpAddressFieldName", resourceCulture); }
        }

        internal static string DeviceSettings_IPv4Value
        {
            get { return ResourceManager.GetString("DeviceSettings_IPv4Value", resourceCulture); }
        }

        internal static string DeviceSettings_IpVersionFieldName
        {
            get { return ResourceManager.GetString("DeviceSettings_IpVersionFieldName", resourceCulture); }
        }

        internal static string DeviceSettings_MaxConnectionsFieldName
        {
            get { return ResourceManager.GetString("DeviceSettings_MaxConnectionsFieldName", resourceCulture); }
        }

        internal static string DeviceSettings_PrimaryDnsFieldName
        {
            get { return ResourceManager.GetString("DeviceSettings_PrimaryDnsFieldName", resourceCulture); }
        }

        internal static string DeviceSettings_RtspPortFieldName
        {
            get { return ResourceManager.GetString("DeviceSettings_RtspPortFieldName", resourceCulture); }
        }

        internal static string DeviceSettings_SecondaryDnsFieldName
        {
            get { return ResourceManager.GetString("DeviceSettings_SecondaryDnsFieldName", resourceCulture); }
        }

        internal static string DeviceSettings_SubnetMaskFieldName
        {
            get { return ResourceManager.GetString("DeviceSettings_SubnetMaskFieldName", resourceCulture); }
        }

        internal static string DeviceSettings_TcpPortFieldName
        {
            get { return ResourceManager.GetString("DeviceSettings_TcpPortFieldName", resourceCulture); }
        }
    }
}
