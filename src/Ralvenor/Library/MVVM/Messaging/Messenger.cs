/*
 * Keeps a list of registrations, each pairing a recipient, an optional identifier, a notification
 * type and a handler. Send picks the registrations whose type and identifier match exactly and
 * calls their handlers in registration order. The Unregister methods remove them by recipient. A
 * null identifier is a key of its own, so Send without an identifier reaches only handlers
 * registered without one.
 */
using System;
using System.Collections.Generic;

namespace Ralvenor.Library.MVVM.Messaging {
    /// <summary>
    /// Messenger shared by the view models: a notification reaches, synchronously on the sender's
    /// thread, every recipient registered for its type and identifier.
    /// </summary>
    public class Messenger : IMessenger {

        /// <summary>
        /// Created once with the class; Instance always returns this object.
        /// </summary>
        private static readonly Messenger instance = new Messenger();

        private readonly List<Registration> registrations = new List<Registration>();

        private class Registration {
            /// <summary>
            /// Held as a strong reference, so a registered recipient stays reachable until it
            /// unregisters.
            /// </summary>
            public object Recipient;
            public string Identifier;
            public Type NotificationType;
            /// <summary>
            /// Holds an Action&lt;T&gt; for NotificationType; Send casts it back using that same
            /// type.
            /// </summary>
            public Delegate Command;
        }

        /// <summary>
        /// The messenger of the application.
        /// </summary>
        public static Messenger Instance {
            get { return instance; }
        }

        public void Register<TNotification>(object recipient, Action<TNotification> command) {
            Register(recipient, null, command);
        }

        public void Register<TNotification>(object recipient, string identifier, Action<TNotification> command) {
            lock (registrations) {
                // Duplicates are kept: registering the same handler twice makes Send call it
                // twice.
                registrations.Add(new Registration { Recipient = recipient, Identifier = identifier, NotificationType = typeof(TNotification), Command = command });
            }
        }

        public void Send<TNotification>(TNotification notification) {
            Send(notification, null);
        }

        public void Send<TNotification>(TNotification notification, string identifier) {
            List<Registration> receivers;
            // Matching entries are copied under the lock and called outside it, so a handler may
            // register or unregister without deadlock and without changing the list being
            // searched.
            lock (registrations) {
                // Compares the generic type exactly, so a handler registered for a base class or
                // interface does not receive notifications sent as a derived type.
                receivers = registrations.FindAll(r => r.NotificationType == typeof(TNotification) && r.Identifier == identifier);
            }
            foreach (Registration receiver in receivers) {
                ((Action<TNotification>)receiver.Command)(notification);
            }
        }

        /// <summary>
        /// Unregisters the recipient from notifications of this type, whatever their identifier.
        /// </summary>
        public void Unregister<TNotification>(object recipient) {
            lock (registrations) {
                registrations.RemoveAll(r => r.Recipient == recipient && r.NotificationType == typeof(TNotification));
            }
        }

        public void Unregister<TNotification>(object recipient, string identifier) {
            lock (registrations) {
                // Removes only entries whose identifier equals the given one; null matches
                // registrations made without an identifier.
                registrations.RemoveAll(r => r.Recipient == recipient && r.NotificationType == typeof(TNotification) && r.Identifier == identifier);
            }
        }
    }
}
