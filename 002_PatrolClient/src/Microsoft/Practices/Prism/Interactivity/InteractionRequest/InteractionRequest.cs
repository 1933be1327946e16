/*
 * Lets a view model ask its view for an interaction. Raise fires Raised with the notification and
 * a parameterless callback. Invoking that callback hands the same notification back to the
 * caller's Action<T>. Notification is a plain title-and-content payload.
 */
using System;

namespace Microsoft.Practices.Prism.Interactivity.InteractionRequest
{
    public class InteractionRequest<T> : IInteractionRequest where T : INotification
    {
        public event EventHandler<InteractionRequestedEventArgs> Raised;

        public void Raise(T context)
        {
            Raise(context, c => { });
        }

        public void Raise(T context, Action<T> callback)
        {
            // With no subscriber nothing happens and the callback never runs; a null callback is
            // tolerated when the handler invokes it.
            Raised?.Invoke(this, new InteractionRequestedEventArgs(context, () => callback?.Invoke(context)));
        }
    }

    public class InteractionRequestedEventArgs : System.EventArgs
    {
        public InteractionRequestedEventArgs(INotification context, Action callback)
        {
            this.Context = context;
            this.Callback = callback;
        }

        public INotification Context { get; private set; }

        public Action Callback { get; private set; }
    }

    public class Notification : INotification
    {
        public string Title { get; set; }
        
        public object Content { get; set; }
    }
}
