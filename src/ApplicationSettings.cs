/*
 * Reads application settings from configuration: the integration switch and the export file
 * extension, plus two fixed role GUIDs. The extension is read once it is present and then cached
 * in a static field.
 */
using System;
using System.Configuration;
using JALTEVIK.Entities.BusinessProcedures;

namespace JALTEVIK.BusinessLogic
{
    public static class ApplicationSettings
    {
        private static string _exportFileMask;

        public static bool EnableIntegration
        {
            get
            {
                string enabled = ConfigurationManager.AppSettings["EnableIntegration"];
                
                if (enabled != null)
                {
                    bool result;
                    // bool.TryParse ignores case, so "True" enables integration; any value other
                    // than true or false fails to parse and yields false.
                    bool.TryParse(enabled, out result);
                    return result;
                }

                return false;
            }
        }

        // GUID роли для приложения Страж
        public static Guid StrazhGuid
        {
            get { return Guid.Parse("101C9430-E03C-4A5C-8444-A49544E3B2B4"); }
        }

        // GUID внешней роли
        public static Guid ExternalRoleGuid
        {
            get { return Guid.Parse("C1175E34-0098-4BC7-8FF0-280A47A2FFFA"); }
        }

        public static string ExportFileMask
        {
            get
            {
                // A cached value is returned at once, but an absent or empty value is read again
                // from configuration on every call.
                if (string.IsNullOrEmpty(_exportFileMask))
                {
                    _exportFileMask = ConfigurationManager.AppSettings["ExportFileExtension"];
                    
                    // The extension may be configured with or without the leading dot: "mp4"
                    // becomes ".mp4". An absent key gives no extension.
                    if (_exportFileMask != null && !_exportFileMask.StartsWith("."))
                    {
                        _exportFileMask = "." + _exportFileMask;
                    }
                }

                return _exportFileMask;
            }
        }
    }
}
