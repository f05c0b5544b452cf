// Stand-in for the Ixtelin.Storage account and updater layer, which can't be had here:
// the signed-in user and the password change.
using System.Collections.Generic;

namespace Ixtelin.Storage
{
    public enum ChangePasswordStatus
    {
        Success,
        Fail
    }

    public class ChangePasswordResponse
    {
        public ChangePasswordStatus Status { get; set; }
        public List<string> ErrorCodes { get; } = new List<string>();
    }

    public class IxtelinUser
    {
        internal IxtelinUser(string eMailAddress)
        {
            EMailAddress = eMailAddress;
        }

        public string EMailAddress { get; private set; }

        public string LoggedInAs
        {
            get { return EMailAddress; }
        }

        /// <summary>
        /// 3801 for a wrong old password, 4111 when the new one is too short or not confirmed.
        /// </summary>
        public ChangePasswordResponse ChangePassword(string oldPassword, string newPassword, string confirmPassword)
        {
            ChangePasswordResponse response = new ChangePasswordResponse();
            response.Status = ChangePasswordStatus.Fail;
            List<string[]> accounts = MainStorage.ReadAccounts();
            string[] account = MainStorage.FindAccount(accounts, EMailAddress);
            if (account == null || account[1] != oldPassword)
            {
                response.ErrorCodes.Add("3801");
            }
            else if (!MainStorage.IsValidNewPassword(newPassword, confirmPassword))
            {
                response.ErrorCodes.Add("4111");
            }
            else
            {
                account[1] = newPassword;
                MainStorage.WriteAccounts(accounts);
                response.Status = ChangePasswordStatus.Success;
            }
            return response;
        }
    }
}
