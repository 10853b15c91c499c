namespace Vector.VTP.ControlPlugin.Design
{
#if DEBUG
    using System;
    using System.Security;
    using VTPModule;
    using System.Collections.Generic;
    using Services;
    using Services.Models;
using System.IO;

    /// <summary>
    /// A platform manager service.
    /// </summary>
    internal class DesignPlatformManagerService : IPlatformManagerService
    {
        /// <summary>
        /// Occurs when [admin password changed].
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        public event EventHandler<EventArgs> AdminPasswordChanged
        {
            add { throw new NotSupportedException(); }
            remove { }
        }

        /// <summary>
        /// Occurs when [access mask changed].
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        public event EventHandler<AccessMaskChangedEventArgs> AccessMaskChanged
        {
            add { throw new NotSupportedException(); }
            remove { }
        }

        /// <summary>
        /// Occurs when [admin access lock changed].
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        public event EventHandler<AdminAccessLockChangedEventArgs> AdminAccessLockChanged
        {
            add { throw new NotSupportedException(); }
            remove { }
        }

        /// <summary>
        /// Dummy implementation of the Identify method.
        /// </summary>
        /// <param name="callback">Optional callback passed as an argument.</param>
        public void Identify(ServiceCallback callback = null)
        {
            if (callback != null)
            {
                callback.Invoke(0);
            }
        }

        /// <summary>
        /// Dummy implementation metod to get log files.
        /// </summary>
        /// <param name="callback">Callback for the async call.</param>
        public void GetLogFileList(ServiceCallback<IEnumerable<LogFile>> callback)
        {
            if (callback != null)
            {
                callback.Invoke(0, new List<LogFile>());
            }
        }

        /// <summary>
        /// Dummy implementation of the GetLogFile method.
        /// </summary>
        /// <param name="fileName">Log file name.</param>
        /// <param name="destPath">Destination path.</param>
        /// <param name="callback">Callback to receive the result of the operation.</param>
        public void GetLogFile(string fileName, string destPath, ServiceCallback callback = null)
        {
            if (callback != null)
            {
                callback.Invoke(0);
            }
        }

        /// <summary>
        /// Implementation of the GetLogFiles method.
        /// </summary>
        /// <param name="fileNames">Log file name.</param>
        /// <param name="destPath">Destination path.</param>
        /// <param name="callback">Callback.</param>
        public void GetLogFiles(IEnumerable<string> fileNames, string destPath, ServiceCallback callback = null)
        {
        }

        /// <summary>
        /// Implementation of the ZipAndEncryptFiles method.
        /// </summary>
        /// <param name="filesPath">Folder path with files required for zipping.</param>
        /// <param name="zipPath">Folder path for storing in individual customer zip.</param>
        /// <param name="destFilePath">Path to report file for csv encryption.</param>
        /// <param name="callback">Callback.</param>
        public void ZipAndEncryptFiles(string filesPath, string zipPath, string destFilePath, ServiceCallback<string> callback = null)
        {
        }

        /// <summary>
        /// Implementation of the SendSupportReportViaEmail method.
        /// </summary>
        /// <param name="pathToSupportDataReport">Path to report file.</param>
        /// <param name="callback">Callback.</param>
        public void SendSupportReportViaEmail(string pathToSupportDataReport, ServiceCallback callback = null)
        {
        }

        /// <summary>
        /// Implementation of the SendLogFiles method.
        /// </summary>
        /// <param name="fileNames">Log file names.</param>
        /// <param name="destPath">Destination paths.</param>
        ///  <param name="callback">Callback.</param>
        public void SendLogFiles(IEnumerable<string> fileNames, string destPath, ServiceCallback callback = null)
        {
        }

        /// <summary>
        /// Dummy implementation of the IsAdminAccessUnlocked method.
        /// </summary>
        /// <param name="callback">Callback object.</param>
        public void IsAdminAccessUnlocked(ServiceCallback<bool> callback = null)
        {
            if (callback != null)
            {
                callback.Invoke(0, false);
            }
        }

        /// <summary>
        /// Dummy implementation of the IsAdminPasswordSet method.
        /// </summary>
        /// <param name="callback">Callback object.</param>
        public void IsAdminPasswordSet(ServiceCallback<bool> callback)
        {
        }

        /// <summary>
        /// Dummy implementation of the CheckConnectivity method.
        /// </summary>
        public void CheckConnectivity()
        {
        }

        /// <summary>
        /// Dummy implementation of the ChangeAdminPassword method.
        /// </summary>
        /// <param name="oldPassword">The old password</param>
        /// <param name="newPassword">The new password</param>
        /// <param name="callback">A callback</param>
        public void ChangeAdminPassword(string oldPassword, string newPassword, ServiceCallback callback = null)
        {
        }

        /// <summary>
        /// Dummy implementation of the SetAccessMask method.
        /// </summary>
        /// <param name="accessMask">The AccessMask to set.</param>
        /// <param name="callback">A callback.</param>
        public void SetAccessMask(AccessMask accessMask, ServiceCallback callback = null)
        {
        }

        /// <summary>
        /// Dummy implementation of the GetAccessMask method.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public void GetAccessMask(ServiceCallback<AccessMask> callback = null)
        {
        }

        /// <summary>
        /// Dummy implementation of the UnlockAdminAccess method.
        /// </summary>
        /// <param name="password">The admin password.</param>
        /// <param name="callback">The callback.</param>
        public void UnlockAdminAccess(SecureString password, ServiceCallback callback = null)
        {
            if (callback != null)
            {
                callback.Invoke(0);
            }
        }

        /// <summary>
        /// Dummy implementation of the LockAdminAccess method.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public void LockAdminAccess(ServiceCallback callback = null)
        {
            if (callback != null)
            {
                callback.Invoke(0);
            }
        }

        /// <summary>
        /// Dummy implementation of the PrepareFastBootMode method.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public void PrepareFastBootMode(ServiceCallback callback = null)
        {
            if (callback != null)
            {
                callback.Invoke(0);
            }
        }

        /// <summary>
        /// Dummy implementation of the PrepareConfigMode method.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public void PrepareConfigMode(ServiceCallback callback = null)
        {
            if (callback != null)
            {
                callback.Invoke(0);
            }
        }
    }
#endif
}
