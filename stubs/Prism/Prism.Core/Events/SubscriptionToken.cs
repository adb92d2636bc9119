// Part of the stand-in replacement for the Prism library (written from the project's callers).
namespace Prism.Events
{
    /// <summary>
    /// Identifies one subscription to an event.
    /// </summary>
    public sealed class SubscriptionToken
    {
        internal SubscriptionToken()
        {
        }
    }
}
