// Part of the stand-in replacement for the Prism library (written from the project's callers).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;

namespace Prism.Regions
{
    internal enum JournalMove
    {
        New,
        Back,
        Forward
    }

    /// <summary>
    /// Navigates one region: asks the active view to confirm, reuses or creates the target view,
    /// calls the navigation callbacks on views and their DataContext, records the journal and
    /// raises Navigated.
    /// </summary>
    internal sealed class RegionNavigationService : IRegionNavigationService
    {
        private readonly Region region;
        private readonly RegionManager manager;
        private readonly RegionNavigationJournal journal;

        internal RegionNavigationService(Region region, RegionManager manager)
        {
            this.region = region;
            this.manager = manager;
            journal = new RegionNavigationJournal(this);
        }

        public event EventHandler<RegionNavigationEventArgs> Navigated;

        public IRegion Region => region;

        public IRegionNavigationJournal Journal => journal;

        internal void RequestNavigate(string target, NavigationParameters parameters, JournalMove move)
        {
            Type viewType = manager.FindViewType(target);
            if (viewType == null)
            {
                Trace.TraceWarning("Navigation of region '{0}' dropped: no view registered as '{1}'.", region.Name, target);
                return;
            }

            var context = new NavigationContext(this, target, parameters ?? new NavigationParameters());
            object leaving = region.ActiveView;
            Confirm(Participants(leaving), 0, context, allowed =>
            {
                if (allowed)
                {
                    Complete(viewType, context, leaving, move);
                }
            });
        }

        private static void Confirm(object[] participants, int index, NavigationContext context, Action<bool> done)
        {
            for (; index < participants.Length; index++)
            {
                if (participants[index] is IConfirmNavigationRequest confirm)
                {
                    int next = index + 1;
                    confirm.ConfirmNavigationRequest(context, ok =>
                    {
                        if (ok)
                        {
                            Confirm(participants, next, context, done);
                        }
                        else
                        {
                            done(false);
                        }
                    });
                    return;
                }
            }

            done(true);
        }

        private void Complete(Type viewType, NavigationContext context, object leaving, JournalMove move)
        {
            object view = FindReusableView(viewType, context) ?? manager.CreateView(viewType);

            foreach (object participant in Participants(leaving))
            {
                (participant as INavigationAware)?.OnNavigatedFrom(context);
            }

            region.Activate(view);
            journal.Record(new JournalEntry(context.Target, context.Parameters), move, PersistInHistory(view));

            foreach (object participant in Participants(view))
            {
                (participant as INavigationAware)?.OnNavigatedTo(context);
            }

            Navigated?.Invoke(this, new RegionNavigationEventArgs(context));
        }

        private object FindReusableView(Type viewType, NavigationContext context)
        {
            foreach (object candidate in region.Views)
            {
                if (candidate.GetType() != viewType)
                {
                    continue;
                }

                bool aware = false;
                bool accepted = true;
                foreach (object participant in Participants(candidate))
                {
                    if (participant is INavigationAware navigationAware)
                    {
                        aware = true;
                        accepted &= navigationAware.IsNavigationTarget(context);
                    }
                }

                // A view of the target type is reused only when it or its DataContext implements
                // INavigationAware and every such participant accepts. A candidate with no
                // INavigationAware participant is skipped, so a new view is created, whereas Prism
                // reuses such a candidate.
                if (aware && accepted)
                {
                    return candidate;
                }
            }

            return null;
        }

        private static bool PersistInHistory(object view)
        {
            foreach (object participant in Participants(view))
            {
                if (participant is IJournalAware journalAware && !journalAware.PersistInHistory())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The view and, when different, its DataContext.
        /// </summary>
        private static object[] Participants(object view)
        {
            if (view == null)
            {
                return Array.Empty<object>();
            }

            object dataContext = (view as FrameworkElement)?.DataContext;
            return dataContext == null || ReferenceEquals(dataContext, view) ? new[] { view } : new[] { view, dataContext };
        }
    }

    internal sealed class JournalEntry
    {
        internal JournalEntry(string target, NavigationParameters parameters)
        {
            Target = target;
            Parameters = parameters;
        }

        internal string Target { get; }

        internal NavigationParameters Parameters { get; }
    }

    /// <summary>
    /// Back/forward history; the current entry is kept only when its view persists in history.
    /// </summary>
    internal sealed class RegionNavigationJournal : IRegionNavigationJournal
    {
        private readonly RegionNavigationService service;
        private readonly Stack<JournalEntry> back = new Stack<JournalEntry>();
        private readonly Stack<JournalEntry> forward = new Stack<JournalEntry>();
        private JournalEntry current;

        internal RegionNavigationJournal(RegionNavigationService service)
        {
            this.service = service;
        }

        public bool CanGoBack => back.Count > 0;

        public bool CanGoForward => forward.Count > 0;

        public void GoBack()
        {
            if (CanGoBack)
            {
                JournalEntry entry = back.Peek();
                service.RequestNavigate(entry.Target, entry.Parameters, JournalMove.Back);
            }
        }

        public void GoForward()
        {
            if (CanGoForward)
            {
                JournalEntry entry = forward.Peek();
                service.RequestNavigate(entry.Target, entry.Parameters, JournalMove.Forward);
            }
        }

        internal void Record(JournalEntry entry, JournalMove move, bool persist)
        {
            switch (move)
            {
                case JournalMove.Back when back.Count > 0:
                    entry = back.Pop();
                    if (current != null)
                    {
                        forward.Push(current);
                    }

                    break;
                case JournalMove.Forward when forward.Count > 0:
                    entry = forward.Pop();
                    if (current != null)
                    {
                        back.Push(current);
                    }

                    break;
                default:
                    if (current != null)
                    {
                        back.Push(current);
                    }

                    forward.Clear();
                    break;
            }

            current = persist ? entry : null;
        }
    }
}
