/*
 * Exposes the platform manager's admin-access, access-mask and password operations as asynchronous
 * calls, and runs a background connectivity check while the proxy is up. Each public operation
 * sends a RequestingData notification and queues a Request on the connection manager. The
 * request's first lambda makes the RPC and sends RequestedData. Its second lambda raises a change
 * event on status 0 and then passes the status to the optional callback. When proxy creation
 * succeeds, ProxyCreationStatus starts the check loop, and mConnectivityEvent is the signal that
 * ends it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using Vector.VTP.ControlPlugin.Messages;
using Vector.VTP.ControlPlugin.Properties;
using Vector.VTP.Core.VectorLightRPC;
using VTPModule;

namespace Vector.VTP.ControlPlugin.Services
{
	internal class PlatformManagerService : ServiceBase<PlatformManager>, IPlatformManagerService
	{
	    /// <summary>
	    /// Holds the task running the current check loop, so StopRunningCheckLoop can tell whether
	    /// a loop is active before it signals.
	    /// </summary>
	    private Task mConnectionCheckTask;
	    /// <summary>
	    /// An AutoResetEvent resets itself once a wait is released, so a signal that ends one loop
	    /// is not seen by the next one.
	    /// </summary>
	    private readonly AutoResetEvent mConnectivityEvent = new AutoResetEvent(false);

		public PlatformManagerService(IConnectionManager connectionManager) : base(connectionManager)
		{
		}

		protected override void ProxyCreationStatus(int? statusCode)
		{
		    // A null status, like any nonzero code, falls to the unavailable branch.
		    if (statusCode == 0)
		    {
		        Messenger.Default.Send(new ServiceNotificationMessage<IPlatformManagerService>(Resources.ProxyServiceAvailable,
		            ServiceNotificationType.Available));

		        // Ends a running check loop; a new loop is then started for the new proxy.
		        StopRunningCheckLoop();

                // Both loops may briefly run side by side. The Synchronized attribute on
                // CheckConnectivityPeriodically makes the new loop wait until the old one has
                // returned.
                mConnectionCheckTask = Task.Run(() => CheckConnectivityPeriodically());
		    }
		    else
		    {
		        Messenger.Default.Send(new ServiceNotificationMessage<IPlatformManagerService>(Resources.ProxyServiceUnavailable,
		            ServiceNotificationType.NotReachable));
                StopRunningCheckLoop();
            }
        }

        /// <summary>
        /// Signals a running check loop so it exits its wait. With no loop running the event is
        /// left unset, so the next started loop keeps checking.
        /// </summary>
        private void StopRunningCheckLoop()
        {
            if (mConnectionCheckTask != null && mConnectionCheckTask.Status == TaskStatus.Running)
            {
                mConnectivityEvent.Set();
            }
        }

		protected override int? CreateProxy(VectorLightRPCNet.ORB orbObject, uint connectionHandle)
		{
			VectorLightRPCNet.Version version;

			return Globals.CreateProxy(orbObject, connectionHandle,
				"PlatformManager", ref RpcManager, out version);
		}

		/// <summary>
		/// NotifyStatusIfError in ServiceBase sends a status message only when this returns a
		/// non-empty string. SUCCESS and any code not listed here therefore produce no message.
		/// </summary>
		protected override string CreateStatusMessageFromStatusCode(StatusCode statusCode)
		{
			var statusMessage = String.Empty;

			switch (statusCode)
			{
				case StatusCode.SUCCESS:
					// Do nothing
					break;
				case StatusCode.ACCESS_DENIED:
					statusMessage = Resources.ErrorMessageAccessDenied;
					break;
			    // Five configuration codes share one read-only message.
			    case StatusCode.FACTORY_CONFIGURATION_EXISTS:
			    case StatusCode.CONFIGURATION_ALREADY_SET:
			    case StatusCode.CONFIGURATION_READONLY:
			    case StatusCode.CONFIGURATION_READ_ERROR:
			    case StatusCode.CONFIGURATION_WRITE_ERROR:
			        statusMessage = Resources.ErrorMessageConfigurationReadOnly;
			        break;
            }
			return statusMessage;
		}

		protected override string StatusTitle
		{
			get { return Resources.PlatformManagerStatusTitle; }
		}

        /// <summary>
        /// Locks on the instance, so only one loop body runs at a time for this service.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void CheckConnectivityPeriodically()
        {
            // Checks once at once, then waits up to 2000 ms for a signal. WaitOne returns true
            // when mConnectivityEvent is set, which exits the loop; a timeout runs another check.
            do
            {
                CheckConnectivity();
            } while (!mConnectivityEvent.WaitOne(2000));
        }

        private void CheckConnectivity()
        {
            // The RPC is queued rather than called directly, because ServiceBase keeps RPC calls
            // on the message handler thread.
            var request = new Request(() =>
            {
                int? status = null;

                if (RpcManager != null)
                {
                    try
                    {
                        status = RpcManager.CheckConnection();
                    }
                    catch (Exception)
                    {
                        System.Diagnostics.Trace.TraceInformation(Resources.TraceErrorConnectivity);
                    }
                }

                return new Response(status);
            },
            response =>
            {
                
            });

            ConnectionManager.AddRequestToMessageQueue(request);
        }


        /// <summary>
        /// The request lambda runs on the message handler thread and sends RequestedData before the
        /// response lambda runs. With no proxy, the callback receives a null status.
        /// </summary>
        public void ChangeAdminPassword(string oldPassword, string newPassword, ServiceCallback callback = null)
        {
            NotifyRequestStart("ChangeAdminPassword");

            var request = new Request(() =>
            {
                int? status = null;
                if (RpcManager != null)
                {
                    status = RpcManager.ChangeAdminPassword(oldPassword, newPassword);
                }

                NotifyRequestEnd("ChangeAdminPassword");
                return new Response(status);
            },
            (response) =>
            {
                // AdminPasswordChanged is raised only on status 0; the callback is invoked on
                // failure as well.
                if (response.StatusCode == 0)
                    OnAdminPasswordChanged(EventArgs.Empty);

                if (callback != null)
                    callback(response.StatusCode);
            });

            ConnectionManager.AddRequestToMessageQueue(request);
        }

        public void GetAccessMask(ServiceCallback<AccessMask> callback = null)
        {
            NotifyRequestStart("GetAccessMask");

            var request = new Request(() =>
            {
                int? status = null;
                // Stays null when there is no proxy, so the callback can receive a null status
                // with a null mask.
                AccessMask mask = null;
                if (RpcManager != null)
                {
                    status = RpcManager.GetAccessMask(out mask);
                }

                NotifyRequestEnd("GetAccessMask");
                return new Response(status, mask);
            },
                response =>
                {
                    if (callback != null)
                        callback(response.StatusCode, (AccessMask) response.Data);
                });

            ConnectionManager.AddRequestToMessageQueue(request);
        }

        public void IsAdminAccessUnlocked(ServiceCallback<bool> callback)
        {
            NotifyRequestStart("IsAdminAccessUnlocked");

            var request = new Request(() =>
            {
                int? status = null;
                // With no proxy, false is reported together with a null status.
                bool isUnlocked = false;
                if (RpcManager != null)
                {
                    status = RpcManager.IsAdminAccessUnlocked(out isUnlocked);
                }

                NotifyRequestEnd("IsAdminAccessUnlocked");
                return new Response(status, isUnlocked);
            },
                response =>
                {
                    if (callback != null)
                        callback(response.StatusCode, (bool) response.Data);
                });

            ConnectionManager.AddRequestToMessageQueue(request);
        }

        public void IsAdminPasswordSet(ServiceCallback<bool> callback)
        {
            NotifyRequestStart("IsAdminPasswordSet");

            var request = new Request(() =>
            {
                int? status = null;
                bool isSet = false;
                if (RpcManager != null)
                {
                    status = RpcManager.IsAdminPasswordSet(out isSet);
                }

                NotifyRequestEnd("IsAdminPasswordSet");
                return new Response(status, isSet);
            },
                response =>
                {
                    if (callback != null)
                        callback(response.StatusCode, (bool) response.Data);
                });

            ConnectionManager.AddRequestToMessageQueue(request);
        }

        public void SetAccessMask(AccessMask accessMask, ServiceCallback callback = null)
        {
            NotifyRequestStart("SetAccessMask");

            var request = new Request(() =>
            {
                int? status = null;
                if (RpcManager != null)
                {
                    status = RpcManager.SetAccessMask(accessMask);
                }

                NotifyRequestEnd("SetAccessMask");
                return new Response(status);
            },
            response =>
            {
                // The event carries the mask that was sent, not one read back from the device.
                if (response.StatusCode == 0)
                    OnAccessMaskChanged(new AccessMaskChangedEventArgs(accessMask));

                if (callback != null)
                    callback(response.StatusCode);
            });

            ConnectionManager.AddRequestToMessageQueue(request);
        }

        /// <summary>
        /// Requests admin access unlock with the given password.
        /// </summary>
        [SecurityCritical]
        public void UnlockAdminAccess(SecureString password, ServiceCallback callback = null)
        {
            NotifyRequestStart("UnlockAdminAccess");

            var request = new Request(() =>
            {
                int? status = null;
                if (RpcManager != null)
                {
                    string pw;
                    // The using block disposes the caller's SecureString, but only when a proxy
                    // exists; otherwise the password is left undisposed.
                    using (password)
                    {
                        // The password is copied into an unmanaged BSTR and then into a managed
                        // string. The finally block zeroes and frees the BSTR even if the copy
                        // throws.
                        var bstr = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(password);

                        try
                        {
                            pw = System.Runtime.InteropServices.Marshal.PtrToStringBSTR(bstr);
                        }
                        finally
                        {
                            System.Runtime.InteropServices.Marshal.ZeroFreeBSTR(bstr);
                        }
                    }

                    status = RpcManager.UnlockAdminAccess(pw);
                }
                
                NotifyRequestEnd("UnlockAdminAccess");
                return new Response(status);
            },
            response =>
            {
                if (response.StatusCode == 0)
                    OnAdminAccessLockChanged(new AdminAccessLockChangedEventArgs(true));

                if (callback != null)
                    callback(response.StatusCode);
            });

            ConnectionManager.AddRequestToMessageQueue(request);
        }

        public void LockAdminAccess(ServiceCallback callback = null)
        {
            NotifyRequestStart("LockAdminAccess");

            var request = new Request(() =>
            {
                int? status = null;
                if (RpcManager != null)
                {
                    status = RpcManager.LockAdminAccess();
                }

                NotifyRequestEnd("LockAdminAccess");
                return new Response(status);
            },
            response =>
            {
                // Locking reports two changes: lock state false and an empty, default-constructed
                // AccessMask.
                if (response.StatusCode == 0)
                {
                    OnAdminAccessLockChanged(new AdminAccessLockChangedEventArgs(false));
                    OnAccessMaskChanged(new AccessMaskChangedEventArgs(new AccessMask()));
                }

                if (callback != null)
                    callback(response.StatusCode);
            });

            ConnectionManager.AddRequestToMessageQueue(request);
        }

        public event EventHandler<EventArgs> AdminPasswordChanged;
        public event EventHandler<AccessMaskChangedEventArgs> AccessMaskChanged;
        public event EventHandler<AdminAccessLockChangedEventArgs> AdminAccessLockChanged;

        protected virtual void OnAdminAccessLockChanged(AdminAccessLockChangedEventArgs e)
        {
            // Copies the delegate to a local, so a handler removed between the null check and the
            // call cannot cause a NullReferenceException.
            var handler = AdminAccessLockChanged;

            if (handler != null)
                handler(this, e);
        }

        private void OnAccessMaskChanged(AccessMaskChangedEventArgs e)
        {
            var handler = AccessMaskChanged;

            if (handler != null)
                handler(this, e);
        }

        private void OnAdminPasswordChanged(EventArgs e)
        {
            var handler = AdminPasswordChanged;

            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// The method name is the notification text, so a RequestingData and its matching
        /// RequestedData message carry the same string.
        /// </summary>
        private static void NotifyRequestStart(string methodName)
        {
            Messenger.Default.Send(new ServiceNotificationMessage<IPlatformManagerService>(methodName,
                ServiceNotificationType.RequestingData));
        }

        private static void NotifyRequestEnd(string methodName)
        {
            Messenger.Default.Send(new ServiceNotificationMessage<IPlatformManagerService>(methodName,
                ServiceNotificationType.RequestedData));
        }
	}
}
