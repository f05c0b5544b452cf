/*
 * Provides static helpers over the MainStorage singleton for logging in, registering and working
 * with the updater's current and previous work lists. AuthenticateUser and RegisterUser flatten a
 * response into a bool, a status code and a message string; LogMeIn is the form used by the login
 * dialog. The update methods get the current list through UpdateCurrentWorkList, which runs
 * CheckForUpdates("Daltevia") when no current list exists yet. They match current and previous
 * items by DisplayName.
 */
using Ixtelin;
using Ixtelin.Daltevia.Common;
using Ixtelin.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Ixtelin.Daltevia.Settings
{
    public class DalteviaSettings
    {        
        /// <summary>
        /// status and message are filled on both outcomes. On failure the message is the error
        /// codes joined with commas, for example "3801,4004", or ResponseMessage when there are no
        /// codes; the login dialog splits this string back into codes.
        /// </summary>
        public static bool AuthenticateUser(String username, String password, ref int status, ref string message)
        {
            bool bSuccess = false;
            LoginRequest loginRequest = new LoginRequest();
            loginRequest.Username = username;
            loginRequest.Password = password;            
            LoginResponse loginResponse = Singleton<Ixtelin.Storage.MainStorage>.Instance.Authenticate(loginRequest);
            if (loginResponse.Status == LoginStatus.SUCCESS)
            {
                status = loginResponse.ResponseCode;
                message = loginResponse.ResponseMessage;
                               
                bSuccess = true;
            }
            else
            {
                status = loginResponse.ResponseCode;
                message = loginResponse.ErrorCodes.Count == 0 ? loginResponse.ResponseMessage : string.Join(",", loginResponse.ErrorCodes.ToArray());
                bSuccess = false;
            }
            return bSuccess;
        }

        public static string GetLoggedInUser(string username)
        {   
            Ixtelin.Storage.IxtelinUser user = Ixtelin.Daltevia.Common.Singleton< Ixtelin.Storage.MainStorage>.Instance.CurrentUser;
            if (user != null)
            {
                return user.LoggedInAs;
            }            
            return string.Empty;
        }

        /// <summary>
        /// The one password is sent as both Password1 and Password2, so the confirmation always
        /// matches here. The message follows the same code-joining rule as AuthenticateUser.
        /// </summary>
        public static bool RegisterUser(String username, String password, ref int status, ref string message)
        {
            bool bSuccess = false;
            RegisterUserRequest RegUserReq = new RegisterUserRequest();
            RegUserReq.ID = username;
            RegUserReq.Password1 = password;
            RegUserReq.Password2 = password;
            RegisterUserResponse RegUserRes = Singleton<MainStorage>.Instance.RegisterUser(RegUserReq);
            status = RegUserRes.ResponseCode;
            message = RegUserRes.ErrorCodes.Count == 0 ? RegUserRes.ResponseMessage : string.Join(",", RegUserRes.ErrorCodes.ToArray());
            bSuccess = RegUserRes.Status == RegisterUserStatus.SUCCESS;
            return bSuccess;
        }

        /// <summary>
        /// Wraps AuthenticateUser and drops the numeric status, keeping only the message for the
        /// caller.
        /// </summary>
        public static bool LogMeIn(String username, String password, ref string message)
        {
            bool bSuccess = false;
            int iStatus = 0;
            if (AuthenticateUser(username, password, ref iStatus, ref message))
            {
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// The same request as AuthenticateUser but with IsCached set; only success or failure is
        /// returned, with no code or message.
        /// </summary>
        public static bool CachedLogin(String username, String password)
        {
            LoginRequest loginRequest = new LoginRequest();
            loginRequest.Username = username;
            loginRequest.Password = password;
            loginRequest.IsCached = true;          
            LoginResponse loginResponse = Singleton<Ixtelin.Storage.MainStorage>.Instance.Authenticate(loginRequest);
            return loginResponse.Status == LoginStatus.SUCCESS;
        }

        // User requesting update info
        static public bool GetUpdateInfo(ref List<ProductUpdates> updateInfo)
        {
            UpdaterWorkList current = UpdateCurrentWorkList();
            UpdaterWorkList previous = UpdaterWorkList.Previous;
            if (previous == null)
                return false; 

            // Add previous information for all items ..
            foreach (UpdaterWorkItem item in previous.WorkList)
            {
                // Previous items are reported as installed, with current and latest version both
                // set to the version they had.
                ProductUpdates eUI = new ProductUpdates();
                eUI.Priority = item.UpdateItem.InstallationPriority;
                eUI.ProductName = item.UpdateItem.DisplayName;
                eUI.LatestVersion = item.UpdateItem.Version;
                eUI.CurrentVersion = item.UpdateItem.Version;
                eUI.ReleaseLog = string.Empty;
                eUI.Installed = true;                    
                
                updateInfo.Add(eUI);
            }

            // With no current list, or with all required updates done, the previous-list entries
            // are returned as they are and Status is left unset.
            if (current == null || current.UpdatesCompleted >= current.UpdatesRequired)
            {
                return true;
            }

            // Now merge in information from the current work list
            var updatedItems = from c in current.WorkList
                               join p in updateInfo on c.UpdateItem.DisplayName equals p.ProductName
                               select new { xCurr = c, xPrev = p };

            foreach (var item in updatedItems)
            {
                item.xPrev.LatestVersion = item.xCurr.UpdateItem.Version;
                item.xPrev.ReleaseLog = string.Empty;
                bool bVersionsMatch = item.xPrev.CurrentVersion.Equals(item.xCurr.UpdateItem.Version);
                if (bVersionsMatch)
                {
                    item.xPrev.Status = UpdateStatus.Installed;
                }
                else
                {
                    item.xPrev.Status = UpdateStatus.HasUpdates;
                }
                item.xPrev.Installed = bVersionsMatch;
            }
            return true;
        }

        /// <summary>
        /// Returns false for a null or empty product list or a missing current list. Otherwise it
        /// returns true even if no DisplayName matches, and current items without a matching
        /// product keep their action.
        /// </summary>
        public static bool UpdateWorklist(List<Ixtelin.Daltevia.Settings.ProductUpdates> products)
        {
            if(products == null || products.Count == 0)
            {
                return false;
            }
            UpdaterWorkList currentList = UpdateCurrentWorkList();
            if (currentList == null)
            {
                return false;
            }
            var productUpdates = from current in currentList.WorkList
                                 join product in products on current.UpdateItem.DisplayName equals product.ProductName
                                 select new { current, product };

            foreach (var updates in productUpdates)
            {
                // DoUpdate false gives Ignore; otherwise an empty CurrentVersion means the product
                // is not installed yet, giving Install, and any other version gives Update.
                updates.current.UpdateAction = (updates.product.DoUpdate == false)
                            ? UpdaterWorkAction.Ignore
                            : (updates.product.CurrentVersion == "")
                                ? UpdaterWorkAction.Install
                                : UpdaterWorkAction.Update;
            }            
            return true;
        }

        public static bool CheckforPendingUpdates()
        {
            UpdaterWorkList current = UpdateCurrentWorkList();
            UpdaterWorkList previous = UpdaterWorkList.Previous;
            // Needs both lists and at least one outstanding required update before any versions
            // are compared.
            if(current == null || previous == null || current.UpdatesCompleted >= current.UpdatesRequired)
            {
                return false;
            }

            // Pending means the current list has outstanding updates and some item with the same
            // DisplayName has a different version; with no previous list, no item has one.
            var updateCnt = from c in current.WorkList
                            join p in previous.WorkList on c.UpdateItem.DisplayName equals p.UpdateItem.DisplayName
                            where c.UpdateItem.Version != p.UpdateItem.Version
                            select new { c, p };

            return updateCnt.Count() > 0;
        }

        /// <summary>
        /// Pids is reset to an empty array first, so every false return leaves it empty.
        /// </summary>
        public static bool CheckforPendingInstall(ref int[] Pids)
        {
            UpdaterWorkList current = UpdateCurrentWorkList();
            UpdaterWorkList previous = UpdaterWorkList.Previous;
            Pids = new int[0];
            if (current == null || current.UpdatesCompleted >= current.UpdatesRequired)
            {
                return false;
            }
           // Only current items with a non-zero USB product ID count as devices.
           var newUpdates = current.WorkList.Where(c => c.UpdateItem.USBProductID != 0)
                                        .Select(c => new { c.UpdateItem.DisplayName, Pid = c.UpdateItem.USBProductID });

           // With no previous list, as on a first run, every device of the current list is new.
           var oldUpdates = (previous == null ? new List<UpdaterWorkItem>() : previous.WorkList).Select(p => new { p.UpdateItem.DisplayName, Pid = p.UpdateItem.USBProductID });

           // Except compares the anonymous (DisplayName, Pid) pairs by value and drops duplicates.
           // A device whose name or Pid differs from every previous entry counts as new.
           var newDevices = newUpdates.Except(oldUpdates);
           if (newDevices == null || newDevices.Count() == 0)
           {
               return false; 
           }
           // The array is sized to all new devices, but only positive Pids are copied; a skipped
           // negative Pid leaves a 0 at the array's end.
           Pids = new int[newDevices.Count()];
           int i = 0;
           foreach (var device in newDevices)
           {
               int p = device.Pid;
               if (p > 0)
               {
                   Pids[i++] = p;
               }
           }
           return true;
        }

        /// <summary>
        /// Fetches the current list, running an update check for "Daltevia" once if none exists. It
        /// returns null when there is still no list after that check.
        /// </summary>
        static UpdaterWorkList UpdateCurrentWorkList()
        {
            UpdaterWorkList current = UpdaterWorkList.Current;
            if (current == null)
            {
                Singleton<Ixtelin.Storage.MainStorage>.Instance.CheckForUpdates("Daltevia");
                current = UpdaterWorkList.Current;
                if (current == null)
                    return null; 
            }
            return current;
        }
    }
}
