/*
 * Base for the WPF implementors, holding the dispatcher that owns their WPF objects. Both Invoke
 * overloads run the delegate directly when the caller already has access. Otherwise they block
 * while the dispatcher runs it at Render priority, and the generic form returns its result.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
    public abstract class Implementor
    {
        private readonly Dispatcher dispatcher;

        protected Implementor(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        protected void Invoke(Action action)
        {
            if (dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(DispatcherPriority.Render, action);
        }

        protected T Invoke<T>(Func<T> function)
        {
            if (dispatcher.CheckAccess())
                return function();
            return (T)dispatcher.Invoke(DispatcherPriority.Render, function);
        }
    }
}
