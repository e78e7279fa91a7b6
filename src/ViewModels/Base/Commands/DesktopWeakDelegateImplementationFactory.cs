/*
 * Creates plain WeakDelegate wrappers and is one implementation that
 * WeakDelegateFactory.Initialize accepts.
 */
using System;

namespace PriraRa.Installer.ViewModels.Base.Commands
{
    public class DesktopWeakDelegateImplementationFactory : IWeakDelegateImplementationFactory
    {
        public WeakDelegate Create(Delegate source)
        {
            return new WeakDelegate(source);
        }
    }
}
