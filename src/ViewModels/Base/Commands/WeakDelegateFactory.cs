using System;

namespace PriraRa.Installer.ViewModels.Base.Commands
{
    /// <summary>
    /// Class to create weak event handlers
    /// </summary>
    public static class WeakDelegateFactory
    {
        /// <summary>Implementation factory</summary>
        private static IWeakDelegateImplementationFactory _implementationFactory;

        /// <summary>
        /// Initialize factory
        /// </summary>
        /// <param name="implementationFactory">Platform dependent factory</param>
        public static void Initialize(IWeakDelegateImplementationFactory implementationFactory)
        {
            // This must run before any command subscription. Calling it again replaces the factory
            // for all later calls.
            _implementationFactory = implementationFactory;
        }

        /// <summary>
        /// Create weak delegate for specified delegate
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static WeakDelegate Create(Delegate source)
        {
            // This fails loudly rather than creating strong references as a fallback.
            if (_implementationFactory == null)
                throw new InvalidOperationException($"{nameof(WeakDelegateFactory)} is not initialized");
            return _implementationFactory.Create(source);
        }
    }
}
