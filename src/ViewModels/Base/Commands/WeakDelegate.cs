/*
 * Holds a delegate's target through a WeakReference together with its MethodInfo, so keeping the
 * wrapper does not keep the target alive. Two wrappers are equal when they have the same method
 * and their targets are currently equal. This lets a newly built wrapper match a stored one on
 * removal.
 */
using System;
using System.Reflection;

namespace PriraRa.Installer.ViewModels.Base.Commands
{
    public class WeakDelegate
    {
        private readonly MethodInfo _methodInfo;
        private readonly WeakReference _target;

        public WeakDelegate(Delegate source)
        {
            // For a static method, Target is null, so the weak reference holds null.
            _target = new WeakReference(source.Target);
            _methodInfo = source.Method;
        }

        private bool Equals(WeakDelegate other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // A collected target reads as null, so it then matches any wrapper of the same method
            // whose target is also null.
            return Equals(other._target.Target, _target.Target) && Equals(other._methodInfo, _methodInfo);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (obj.GetType() != typeof(WeakDelegate))
                return false;

            return Equals((WeakDelegate)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var target = _target.Target;
                // Multiplies the target's hash by 397 and XORs it with the method's hash; a null
                // or collected target contributes 0.
                return ((target != null ? target.GetHashCode() : 0) * 397) ^ (_methodInfo != null ? _methodInfo.GetHashCode() : 0);
            }
        }
    }
}
