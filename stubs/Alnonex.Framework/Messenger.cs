// MvvmLight Messenger 的替身：交给 CommunityToolkit.Mvvm 的 WeakReferenceMessenger 传递消息
using System;
using CommunityToolkit.Mvvm.Messaging;

namespace GalaSoft.MvvmLight.Messaging
{
    public class Messenger
    {
        private static readonly Messenger defaultMessenger = new Messenger();

        public static Messenger Default
        {
            get { return defaultMessenger; }
        }

        public void Register<TMessage>(object recipient, Action<TMessage> action) where TMessage : class
        {
            // A second registration of the same recipient for the same message type throws in
            // WeakReferenceMessenger, whereas MvvmLight accepts it.
            WeakReferenceMessenger.Default.Register<object, TMessage>(recipient, (r, message) => action(message));
        }

        public void Unregister<TMessage>(object recipient, Action<TMessage> action) where TMessage : class
        {
            // The action argument is ignored here, so every TMessage handler of this recipient is
            // removed, unlike MvvmLight, which removes only the given action.
            WeakReferenceMessenger.Default.Unregister<TMessage>(recipient);
        }

        public void Send<TMessage>(TMessage message) where TMessage : class
        {
            WeakReferenceMessenger.Default.Send(message);
        }
    }
}
