using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanterex.Platform.Messaging
{
    /// <summary>
    /// Delivers each sent message to the actions registered for its exact type (the T of Send), on
    /// the sender's thread, in registration order. A message sent with a token reaches only the
    /// registrations made with an equal token; one sent without reaches only those made without.
    /// Registrations are held strongly until unregistered.
    /// </summary>
    public class Messenger
    {
        private class Registration
        {
            public Type MessageType;
            public object Recipient;
            public object Token;
            public Delegate Action;
        }

        private readonly List<Registration> registrations = new List<Registration>();

        public void Register<T>(object recipient, Action<T> action, bool keepTargetAlive = false)
        {
            Register(recipient, null, action, keepTargetAlive);
        }

        public void Register<T>(object recipient, object token, Action<T> action, bool keepTargetAlive = false)
        {
            lock (registrations)
            {
                registrations.Add(new Registration { MessageType = typeof(T), Recipient = recipient, Token = token, Action = action });
            }
        }

        public void Send<T>(T message)
        {
            Send(message, null);
        }

        public void Send<T>(T message, object token)
        {
            List<Registration> receivers;
            lock (registrations)
            {
                // A copy, so receivers may register or unregister while the message is delivered.
                receivers = registrations.Where(r => r.MessageType == typeof(T) && Equals(r.Token, token)).ToList();
            }
            foreach (var receiver in receivers)
            {
                ((Action<T>)receiver.Action)(message);
            }
        }

        /// <summary>
        /// Removes every registration of the recipient, whatever the message type.
        /// </summary>
        public void Unregister(object recipient)
        {
            Remove(r => r.Recipient == recipient);
        }

        public void Unregister<T>(object recipient)
        {
            Remove(r => r.Recipient == recipient && r.MessageType == typeof(T));
        }

        public void Unregister<T>(object recipient, Action<T> action)
        {
            Remove(r => r.Recipient == recipient && r.MessageType == typeof(T) && Equals(r.Action, action));
        }

        private void Remove(Predicate<Registration> match)
        {
            lock (registrations)
            {
                registrations.RemoveAll(match);
            }
        }
    }
}
