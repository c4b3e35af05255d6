// Stand-in for GalaSoft MvvmLight (not served on NuGet): the namespaces the library imports, and a Messenger
// that delivers a sent message to the actions registered for its type and token.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalaSoft.MvvmLight
{
    internal static class Anchor { }
}

namespace GalaSoft.MvvmLight.Ioc
{
    internal static class Anchor { }
}

namespace GalaSoft.MvvmLight.Messaging
{
    public class Messenger
    {
        public static Messenger Default { get; } = new Messenger();

        private readonly List<Tuple<Type, object, object, Delegate>> registrations = new List<Tuple<Type, object, object, Delegate>>();

        public void Register<TMessage>(object recipient, object token, Action<TMessage> action)
        {
            lock (registrations)
            {
                registrations.Add(Tuple.Create(typeof(TMessage), recipient, token, (Delegate)action));
            }
        }

        public void Send<TMessage>(TMessage message, object token)
        {
            List<Action<TMessage>> actions;
            lock (registrations)
            {
                actions = registrations.Where(r => r.Item1 == typeof(TMessage) && Equals(r.Item3, token))
                    .Select(r => (Action<TMessage>)r.Item4).ToList();
            }
            foreach (var action in actions)
            {
                action(message);
            }
        }
    }
}
