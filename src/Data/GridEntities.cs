namespace JALTEVIK.Data
{
    public class grid_scheme
    {
        public long id { get; set; }
        public string name { get; set; }

        /// <summary>
        /// The scheme's XML as bytes.
        /// </summary>
        public byte[] scheme { get; set; }
    }

    public class surv_grid
    {
        public long id { get; set; }
        public string name { get; set; }
        public long scheme_id { get; set; }
        public bool is_system_grid { get; set; }
        public virtual grid_scheme grid_scheme { get; set; }
    }

    /// <summary>
    /// One cell of a grid; channel_id is no foreign key, removed channels are tolerated.
    /// </summary>
    public class grid_channel_corespondance
    {
        public long id { get; set; }
        public long grid_id { get; set; }
        public long channel_id { get; set; }
        public long grid_position { get; set; }
        public long play_sound { get; set; }
        public long stream_type_id { get; set; }
        public long keep_aspect_ratio { get; set; }
    }
}
