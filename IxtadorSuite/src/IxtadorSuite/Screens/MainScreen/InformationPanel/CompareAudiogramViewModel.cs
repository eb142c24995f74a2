/*
 * Holds the list of past sessions that can be overlaid for comparison, which one is selected, and
 * whether the panel is expanded. RefreshOverlaySessions swaps in new CompareSession wrappers, all
 * excluded and ordered newest first. Expanding with nothing included includes and selects the
 * wrapper for LatestTestSession, and collapsing excludes them all. Any change on a wrapper raises
 * IncludeItemChanged and, outside compare mode, is forced back to excluded. An IsIncluded change
 * reported by the collection selects that wrapper. Dispose detaches and disposes every wrapper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using Telerik.Windows.Diagrams.Core;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.InformationPanel
{
    public class CompareAudiogramViewModel : ViewModel
    {
        #region Private readonly fields
        private readonly Property<bool> isExpandedProperty;
        private readonly Property<CompareSession> selectedSessionProperty;
        private readonly Property<Visibility> visibilityProperty;
        private readonly ObservableCollectionEx<CompareSession> overlaySessions = new ObservableCollectionEx<CompareSession>();
        private PropertyFactory<CompareAudiogramViewModel> propertyFactory;
        #endregion

        /// <summary>
        /// These names are resolved from property expressions and used both to create the backing
        /// properties and to match change notifications.
        /// </summary>
        public static readonly string IsExpandedPropertyName = TypeUtil.GetPropertyName<CompareAudiogramViewModel>(x => x.IsExpanded);
        public static readonly string SelectedSessionPropertyName = TypeUtil.GetPropertyName<CompareAudiogramViewModel>(x => x.SelectedSession);
        public static readonly string VisibilityPropertyName = TypeUtil.GetPropertyName<CompareAudiogramViewModel>(x => x.Visibility);

        public CompareSession SelectedSession
        {
            get { return selectedSessionProperty.Value; }
            set { selectedSessionProperty.Value = value; }
        }

        public ObservableCollectionEx<CompareSession> OverlaySessions => overlaySessions;

        public bool IsExpanded
        {
            get { return isExpandedProperty.Value; }
            set
            {
                // Returns on an unchanged value, so setting the same value again neither
                // re-includes nor clears sessions.
                if (isExpandedProperty.Value == value)
                {
                    return;
                }

                // Read before the write, this is true only for a true-to-false change, the one
                // case that clears inclusions.
                var isCollapsed = isExpandedProperty.Value && !value;
                isExpandedProperty.Value = value;

                // Auto-include runs only when expanding and nothing is included yet. For example,
                // with three excluded wrappers it includes and selects the one whose EntityId
                // matches LatestTestSession, and it does nothing if none matches.
                if (value && LatestTestSession != null)
                {
                    var includedSession = overlaySessions.Any(x => x.IsIncluded);
                    if (!includedSession)
                    {
                        var sessionToInclude = overlaySessions.FirstOrDefault(x => x.Session.EntityId == LatestTestSession.EntityId);
                        if (sessionToInclude != null)
                        {
                            sessionToInclude.IsIncluded = true;
                            SelectedSession = sessionToInclude;
                        }
                    }
                }
                else if (isCollapsed)
                {
                    foreach (var session in overlaySessions)
                    {
                        session.IsIncluded = false;
                    }
                }
            }
        }

        public Visibility Visibility
        {
            get { return visibilityProperty.Value; }
            set { visibilityProperty.Value = value; }
        }

        public Session LatestTestSession { get; set; }

        public event Action<CompareSession> IncludeItemChanged;

        public CompareAudiogramViewModel()
        {
            propertyFactory = new PropertyFactory<CompareAudiogramViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(IsExpandedPropertyName, out isExpandedProperty);
            propertyFactory.CreateProperty(SelectedSessionPropertyName, out selectedSessionProperty);
            // The panel starts hidden, while IsExpanded and SelectedSession start at their type
            // defaults.
            propertyFactory.CreateProperty(VisibilityPropertyName, out visibilityProperty, Visibility.Hidden);
            overlaySessions.ItemPropertyChanged += OverlaySessionsOnItemPropertyChanged;

        }

        /// <summary>
        /// Replaces the whole list: each new wrapper starts excluded and subscribed, the old ones
        /// are detached and disposed, and the new ones are added by CreationDate, newest first. An
        /// empty sequence leaves the list empty.
        /// </summary>
        public void RefreshOverlaySessions(IEnumerable<Session> sessions)
        {
            var compareSessions = new List<CompareSession>();
            foreach (var session in sessions)
            {
                var tempSession = new CompareSession { Session = session, IsIncluded = false };
                tempSession.PropertyChanged += OnCompareSessionChanged;
                compareSessions.Add(tempSession);
            }
            foreach (var session in overlaySessions)
            {
                session.PropertyChanged -= OnCompareSessionChanged;
                session.Dispose();
            }
            overlaySessions.Clear();
            overlaySessions.AddRange(compareSessions.OrderByDescending(x => x.Session.CreationDate));
        }

        /// <summary>
        /// Runs for any property change on a wrapper, not just IsIncluded. Outside compare mode the
        /// wrapper is reset to excluded, and the handler is detached around that reset so it does
        /// not run again for it.
        /// </summary>
        private void OnCompareSessionChanged(object sender, PropertyChangedEventArgs e)
        {
            IncludeItemChanged?.Invoke((CompareSession)sender);
            if (!MainOffice.Instance.Session.IsCompareSession)
            {
                var compareSession = (CompareSession)sender;
                compareSession.PropertyChanged -= OnCompareSessionChanged;
                compareSession.IsIncluded = false;
                compareSession.PropertyChanged += OnCompareSessionChanged;
            }
        }

        /// <summary>
        /// Returns a new list in the current list order, newest first, so callers can change it
        /// without touching the wrappers.
        /// </summary>
        public List<Session> GetIncludedSessions()
        {
            return new List<Session>(overlaySessions.Where(oSession => oSession.IsIncluded).Select(oSession => oSession.Session));
        }

        /// <summary>
        /// Selects the wrapper whose IsIncluded changed, whether it was turned on or off.
        /// </summary>
        private void OverlaySessionsOnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(CompareSession.IsIncludedPropertyName) && sender is CompareSession)
            {
                selectedSessionProperty.Value = sender as CompareSession;
            }
        }

        /// <summary>
        /// Detaches and disposes every wrapper after the base and factory cleanup, then empties the
        /// list.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
            overlaySessions.ItemPropertyChanged -= OverlaySessionsOnItemPropertyChanged;
            foreach (var session in overlaySessions)
            {
                session.PropertyChanged -= OnCompareSessionChanged;
                session.Dispose();
            }
            overlaySessions.Clear();
        }
    }
}
