/*
 * Declares a factory that wraps any delegate in a WeakDelegate instance.
 */
using System;

namespace PriraRa.Installer.ViewModels.Base.Commands
{
    public interface IWeakDelegateImplementationFactory
    {
        WeakDelegate Create(Delegate source);
    }
}
