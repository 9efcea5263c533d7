namespace JALTEVIK.Data
{
    public class device
    {
        public long id { get; set; }
        public string name { get; set; }
        public string ip { get; set; }
        public long port { get; set; }
        public string login { get; set; }
        public string password { get; set; }

        /// <summary>
        /// 0 while the device is present; a removed device stays hidden until the restart.
        /// </summary>
        public long is_removed { get; set; }

        /// <summary>
        /// The device Guid as text, as channel.guid holds the channel's.
        /// </summary>
        public string guid { get; set; }

        /// <summary>
        /// The Vendor id, as record_file.vendor holds it.
        /// </summary>
        public long vendor { get; set; }
    }

    public class channel
    {
        public long id { get; set; }
        public long device_id { get; set; }
        public string guid { get; set; }
        public string name { get; set; }
        public long channel_number { get; set; }
        public long rec_streamtype_id { get; set; }
        public virtual device device { get; set; }
        public virtual channel_record_folder_correspondence channel_record_folder_correspondence { get; set; }

        /// <summary>
        /// The channel's record folder, kept in channel_record_folder_correspondence; null removes
        /// the link.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public virtual record_folder record_folder
        {
            get { return channel_record_folder_correspondence == null ? null : channel_record_folder_correspondence.record_folder; }
            set
            {
                if (value == null)
                    channel_record_folder_correspondence = null;
                else if (channel_record_folder_correspondence == null)
                    channel_record_folder_correspondence = new channel_record_folder_correspondence { record_folder = value };
                else
                    channel_record_folder_correspondence.record_folder = value;
            }
        }
    }

    public class channel_rtsp
    {
        public long id { get; set; }
        public long? id_channel { get; set; }
        public long? number { get; set; }
        public string link { get; set; }
    }
}
