namespace Vector.VTP.ControlPlugin.Messages
{
    using System;
    using GalaSoft.MvvmLight.Messaging;

    /// <summary>
    /// A message that passes notifications about services.
    /// </summary>
    public abstract class ServiceNotificationMessage : NotificationMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceNotificationMessage" /> class.
        /// </summary>
        /// <param name="serviceType">The service type.</param>
        /// <param name="message">The message text.</param>
        /// <param name="notificationType">Type of the notification.</param>
        public ServiceNotificationMessage(Type serviceType, string message, ServiceNotificationType notificationType)
            : base(message)
        {
            // The notification type and the service type are fixed once set, so one message always
            // describes one service and one kind of change.
            this.ServiceNotificationType = notificationType;
            this.Service = serviceType;
        }

        /// <summary>
        /// Gets the type of the notification.
        /// </summary>
        /// <value>The type of the notification.</value>
        public ServiceNotificationType ServiceNotificationType
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the service type.
        /// </summary>
        public Type Service
        {
            // Receivers can compare this Type against typeof of a service to filter messages
            // without knowing the generic argument.
            get;
            private set;
        }
    }

    /// <summary>
    /// A message that passes notifications about services.
    /// </summary>
    /// <typeparam name="T">The service type.</typeparam>
    public class ServiceNotificationMessage<T> : ServiceNotificationMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceNotificationMessage{T}" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="notificationType">Type of the notification.</param>
        public ServiceNotificationMessage(string message, ServiceNotificationType notificationType)
            : base(typeof(T), message, notificationType)
        {
        }
    }
}
