using System;

namespace Ralvenor.Library.MVVM.Messaging {
    /// <summary>
    /// Command pattern to be used within the MVVM framework.
    /// </summary>
    internal interface ICommandParameter {

        /// <summary>
        /// The command receives a single untyped argument, so the implementer has to cast it to the
        /// type it expects.
        /// </summary>
        void ExecuteParamterCommand(object parameter);

    }

    /// <summary>
    /// Messenger pattern interface to notify observes of notifications.
    /// </summary>
    internal interface IMessenger {

        /// <summary>
        /// Register a notification observer.
        /// </summary>
        /// <typeparam name="TNotification"></typeparam>
        /// <param name="recipient">Registering instance, to be used as a key and to control the lifetime of the registration.</param>
        /// <param name="command">Function to be called upon receipt of the message.</param>
        void Register<TNotification>(object recipient, Action<TNotification> command);

        /// <summary>
        /// Register a notification observer.
        /// </summary>
        /// <typeparam name="TNotification"></typeparam>
        /// <param name="recipient">Registering instance, to be used as a key and to control the lifetime of the
        /// registration.</param>
        /// <param name="identifier">Notification identifier.</param>
        /// <param name="command">Function to be called upon receipt of the message.</param>
        void Register<TNotification>(object recipient, string identifier, Action<TNotification> command);

        /// <summary>
        /// Sends a notification.
        /// </summary>
        /// <typeparam name="TNotification"></typeparam>
        /// <param name="notification">Notification message to send.</param>
        void Send<TNotification>(TNotification notification);

        /// <summary>
        /// Sends a notification.
        /// </summary>
        /// <typeparam name="TNotification"></typeparam>
        /// <param name="notification"></param>
        /// <param name="identifier">Notification identifier.</param>
        void Send<TNotification>(TNotification notification, string identifier);

        /// <summary>
        /// Unregisters a notification observer.
        /// </summary>
        /// <typeparam name="TNotification"></typeparam>
        /// <param name="recipient">Registering instance to unregister. See 'Register()' method.</param>
        void Unregister<TNotification>(object recipient);

        /// <summary>
        /// Unregisters a notification observer.
        /// </summary>
        /// <typeparam name="TNotification"></typeparam>
        /// <param name="recipient">Registering instance to unregister. See 'Register()' method.</param>
        /// <param name="identifier">Notification identifier.</param>
        void Unregister<TNotification>(object recipient, string identifier);

    }

}
