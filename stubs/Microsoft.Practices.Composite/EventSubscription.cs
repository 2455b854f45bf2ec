// Stand-in for the Composite Application Library (CAL): one subscriber of a CompositePresentationEvent.
using System;
using System.Reflection;
using System.Threading;
using Microsoft.Practices.Composite.Events;

namespace Microsoft.Practices.Composite.Presentation
{
    /// <summary>
    /// Holds the subscriber (strongly, or weakly unless kept alive) and the context it is called on.
    /// </summary>
    internal class EventSubscription<TPayload>
    {
        private readonly DelegateReference reference;
        private readonly SynchronizationContext context;

        public EventSubscription(Action<TPayload> action, bool keepSubscriberReferenceAlive, SynchronizationContext context)
        {
            reference = new DelegateReference(action, keepSubscriberReferenceAlive);
            this.context = context;
            Token = new SubscriptionToken();
        }

        public SubscriptionToken Token { get; private set; }

        public Action<TPayload> GetAction()
        {
            return (Action<TPayload>)reference.Target;
        }

        public bool Matches(Action<TPayload> subscriber)
        {
            Action<TPayload> action = GetAction();
            return action != null && action.Equals(subscriber);
        }

        /// <summary>
        /// The call for one publication: direct, or posted to the captured context.
        /// </summary>
        public Action<TPayload> GetDispatchingAction()
        {
            Action<TPayload> action = GetAction();
            if (action == null || context == null)
            {
                return action;
            }
            return payload => context.Post(state => action(payload), null);
        }
    }
}

namespace Microsoft.Practices.Composite
{
    /// <summary>
    /// A delegate held strongly, or through a weak reference to its target.
    /// </summary>
    public class DelegateReference
    {
        private readonly Delegate strongDelegate;
        private readonly WeakReference weakTarget;
        private readonly MethodInfo method;
        private readonly Type delegateType;

        public DelegateReference(Delegate target, bool keepReferenceAlive)
        {
            if (keepReferenceAlive || target.Target == null)
            {
                strongDelegate = target;
            }
            else
            {
                weakTarget = new WeakReference(target.Target);
                method = target.Method;
                delegateType = target.GetType();
            }
        }

        /// <summary>
        /// The delegate, or null once its target was collected.
        /// </summary>
        public Delegate Target
        {
            get
            {
                if (strongDelegate != null)
                {
                    return strongDelegate;
                }
                object target = weakTarget.Target;
                return target == null ? null : Delegate.CreateDelegate(delegateType, target, method);
            }
        }
    }
}
