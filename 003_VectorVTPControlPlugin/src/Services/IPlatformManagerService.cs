namespace Vector.VTP.ControlPlugin.Services
{
    using System;
    using System.Security;
    using Vector.VTP.ControlPlugin.Services.Marshaling;
    using Vector.VTP.ControlPlugin.Services.Models;
    using Vector.VTP.Core.Logging;
    using Vector.VTP.Core.VectorLightRPC;
    using Vector.VTP.Core.VTPIDL;

    /// <summary>
    /// Service offering platform features.
    /// </summary>
    public interface IPlatformManagerService
    {
        /// <summary>
        /// Change the admin password.
        /// </summary>
        /// <param name="oldPassword">The current admin password.</param>
        /// <param name="newPassword">The new password.</param>
        /// <param name="callback">Optional callback invoked when the operation is complete.</param>
        void ChangeAdminPassword(string oldPassword, string newPassword, ServiceCallback callback = null);

        /// <summary>
        /// Set the access mask.
        /// </summary>
        /// <param name="accessMask">Access mask.</param>
        /// <param name="callback">Optional callback invoked when the operation is complete.</param>
        void SetAccessMask(VTPModule.AccessMask accessMask, ServiceCallback callback = null);

        /// <summary>
        /// Get the current access mask.
        /// </summary>
        void GetAccessMask(ServiceCallback<VTPModule.AccessMask> callback);

        /// <summary>
        /// Get the current lock state.
        /// </summary>
        void IsAdminAccessUnlocked(ServiceCallback<bool> callback);

        /// <summary>
        /// Check whether an admin password is set.
        /// </summary>
        void IsAdminPasswordSet(ServiceCallback<bool> callback);

        /// <summary>
        /// Authenticate and gain admin access.
        /// </summary>
        /// <param name="password">The admin password.</param>
        /// <param name="callback">Optional callback invoked when the operation is complete.</param>
        void UnlockAdminAccess(SecureString password, ServiceCallback callback = null);

        /// <summary>
        /// Revoke admin access.
        /// </summary>
        void LockAdminAccess(ServiceCallback callback = null);

        /// <summary>
        /// Raised when the admin password has been changed.
        /// </summary>
        event EventHandler<EventArgs> AdminPasswordChanged;

        /// <summary>
        /// Raised when the access mask has been changed.
        /// </summary>
        event EventHandler<AccessMaskChangedEventArgs> AccessMaskChanged;

        /// <summary>
        /// Raised when the admin access has been unlocked or locked.
        /// </summary>
        event EventHandler<AdminAccessLockChangedEventArgs> AdminAccessLockChanged;
    }
}
