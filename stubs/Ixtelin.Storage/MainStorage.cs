// Stand-in for the Ixtelin.Storage account and updater layer, which can't be had here:
// sign-in, registration and the update check, answered from the files of StorageFolder.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixtelin.Storage
{
    public enum LoginStatus
    {
        SUCCESS,
        FAIL
    }

    public enum RegisterUserStatus
    {
        SUCCESS,
        FAIL
    }

    public class LoginRequest
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public bool IsCached { get; set; }
    }

    public class LoginResponse
    {
        public LoginStatus Status { get; set; }
        public int ResponseCode { get; set; }
        public string ResponseMessage { get; set; } = string.Empty;
        public List<string> ErrorCodes { get; } = new List<string>();
    }

    public class RegisterUserRequest
    {
        public string ID { get; set; }
        public string Password1 { get; set; }
        public string Password2 { get; set; }
    }

    public class RegisterUserResponse
    {
        public RegisterUserStatus Status { get; set; }
        public int ResponseCode { get; set; }
        public string ResponseMessage { get; set; } = string.Empty;
        public List<string> ErrorCodes { get; } = new List<string>();
    }

    /// <summary>
    /// Accounts are the rows "email|password" of accounts.txt. Error codes: 4004 unknown e-mail,
    /// 3801 wrong password, 4110 e-mail already registered, 4111 password too short or not
    /// confirmed.
    /// </summary>
    public class MainStorage
    {
        private const string AccountsFile = "accounts.txt";

        public IxtelinUser CurrentUser { get; private set; }

        /// <summary>
        /// A cached request is checked the same way; success makes that account the current user.
        /// </summary>
        public LoginResponse Authenticate(LoginRequest request)
        {
            LoginResponse response = new LoginResponse();
            string[] account = FindAccount(ReadAccounts(), request.Username);
            if (account == null)
            {
                response.Status = LoginStatus.FAIL;
                response.ErrorCodes.Add("4004");
            }
            else if (account[1] != request.Password)
            {
                response.Status = LoginStatus.FAIL;
                response.ErrorCodes.Add("3801");
            }
            else
            {
                response.Status = LoginStatus.SUCCESS;
                CurrentUser = new IxtelinUser(account[0]);
            }
            return response;
        }

        public RegisterUserResponse RegisterUser(RegisterUserRequest request)
        {
            RegisterUserResponse response = new RegisterUserResponse();
            response.Status = RegisterUserStatus.FAIL;
            List<string[]> accounts = ReadAccounts();
            if (FindAccount(accounts, request.ID) != null)
            {
                response.ErrorCodes.Add("4110");
            }
            else if (!IsValidNewPassword(request.Password1, request.Password2))
            {
                response.ErrorCodes.Add("4111");
            }
            else
            {
                accounts.Add(new string[] { request.ID, request.Password1 });
                WriteAccounts(accounts);
                response.Status = RegisterUserStatus.SUCCESS;
            }
            return response;
        }

        public void Logout()
        {
            CurrentUser = null;
        }

        /// <summary>
        /// Stands in for the update server: the catalogue "&lt;product&gt;.updates.txt" becomes
        /// UpdaterWorkList.Current, null when there is none. UpdatesRequired counts the items that
        /// the installed list does not hold with the same DisplayName and Version.
        /// </summary>
        public void CheckForUpdates(string product)
        {
            UpdaterWorkList current = UpdaterWorkList.Read(product + ".updates.txt");
            if (current != null)
            {
                UpdaterWorkList previous = UpdaterWorkList.Previous;
                current.UpdatesRequired = current.WorkList.Count(c => previous == null
                    || !previous.WorkList.Any(p => p.UpdateItem.DisplayName == c.UpdateItem.DisplayName
                                                && p.UpdateItem.Version == c.UpdateItem.Version));
            }
            UpdaterWorkList.Current = current;
        }

        internal static List<string[]> ReadAccounts()
        {
            return StorageFolder.ReadRows(AccountsFile) ?? new List<string[]>();
        }

        internal static void WriteAccounts(List<string[]> accounts)
        {
            StorageFolder.WriteRows(AccountsFile, accounts);
        }

        internal static string[] FindAccount(List<string[]> accounts, string eMailAddress)
        {
            return accounts.FirstOrDefault(account => string.Equals(account[0], eMailAddress, StringComparison.OrdinalIgnoreCase));
        }

        internal static bool IsValidNewPassword(string password, string confirmPassword)
        {
            return password != null && password.Length >= 8 && password == confirmPassword;
        }
    }
}
