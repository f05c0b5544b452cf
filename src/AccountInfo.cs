using System;

namespace Ixtelin.Daltevia.Settings
{
    /// <summary>
    /// How the create account dialog ended.
    /// </summary>
    public enum AccountCreationStatus
    {
        SUCCESS,
        FAIL,
        CLOSED,
        CANCELLED
    }

    /// <summary>
    /// The account made by the create account dialog, handed back to the login dialog.
    /// </summary>
    public class AccountInfo
    {
        public String UserName { get; set; }
        public String Password { get; set; }
        public bool SavePassword { get; set; }
    }
}
