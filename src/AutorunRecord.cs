using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// The autorun and auto-login preference and the user who may log in automatically.
    /// </summary>
    public class AutorunRecord : IAutorunRecord
    {
        public int Id { get; set; }

        public bool IsAutorunChecked { get; set; }

        public bool IsAutoLoginChecked { get; set; }

        public user User { get; set; }
    }
}
