// Part of the stand-in replacement for the Prism library (written from the project's callers).
namespace Prism.Events
{
    /// <summary>
    /// Where a subscriber is called when an event is published.
    /// </summary>
    public enum ThreadOption
    {
        /// <summary>Inline, on the publishing thread.</summary>
        PublisherThread,

        /// <summary>Posted to the context the event aggregator captured (inline when there was none).</summary>
        UIThread,

        /// <summary>On a thread pool thread.</summary>
        BackgroundThread
    }
}
