/*
 * Keeps a single session log settings record stored as XML under a fixed settings type id, and
 * builds a default in memory when none is stored. Serialize and Deserialize convert between the
 * object and its XML text.
 */
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.SystemLog;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace JALTEVIK.BusinessLogic.Repository
{
    public class SessionLogSettingRepository : SettingsRepository<SessionLogSetting>, ISessionLogSettingRepository
    {
        /// <summary>
        /// Record count given to a default setting built when nothing is stored.
        /// </summary>
        private const int NumberRecordsValue = 1000;

        protected override SettingsTypeId Id
        {
            get
            {
                return SettingsTypeId.UserLogSettingsId;
            }
        }

        public ISessionLogSetting Load()
        {
            SessionLogSetting value = GetById((int) Id);
            // Null means no stored row, so a default is built and marked with setCreated; a loaded
            // one has that mark cleared.
            if (value == null)
            {
                value = new SessionLogSetting
                {
                    NumberRecords = NumberRecordsValue,
                    SelectedTypeIDCollection = new System.Collections.Generic.List<long>()
                };
                value.setCreated();
            }
            else
            {
                value.resetCreated();
            }
                
            // Set after either branch, so both default and loaded settings carry the type id.
            value.Id = (int)Id;
            return value;
        }

        public void Save(ISessionLogSetting data)
        {
            // An ISessionLogSetting of any other type becomes null through the as cast.
            base.Save(data as SessionLogSetting);
        }

        protected override string Serialize(SessionLogSetting value)
        {
            var ser = new XmlSerializer(typeof(SessionLogSetting));
            StringWriter writer = new StringWriter();
            ser.Serialize(writer, value);
            return writer.ToString();
        }

        protected override SessionLogSetting Deserialize(JALTEVIK.Data.setting row, string value)
        {
            var ser = new XmlSerializer(typeof(SessionLogSetting));
            var reader = new StringReader(value);
            // With DTDs prohibited and no resolver, the XML being read cannot pull in external
            // entities.
            var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
            return (SessionLogSetting)ser.Deserialize(xmlReader);
        }
    }
}
