/*
 * Wraps a Session with an IsIncluded flag that starts false and sends change notifications through
 * its property factory. DateTimeString formats the session's creation date for display.
 */
using System;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.InformationPanel
{
    public class CompareSession: NotifyPropertyChanged, IDisposable
    {
        #region Private readonly fields

        private readonly Property<bool> isIncludedProperty;
        private readonly PropertyFactory<CompareAudiogramViewModel> propertyFactory; 

        #endregion

        public static readonly string IsIncludedPropertyName = TypeUtil.GetPropertyName<CompareSession>(x => x.IsIncluded);
        public Session Session { get; set; }
        public bool IsIncluded
        {
            get { return isIncludedProperty.Value; }
            set { isIncludedProperty.Value = value; }
        }

        /// <summary>
        /// Reads Session directly, so Session must be set before anything reads this.
        /// </summary>
        public string DateTimeString => DateUtil.Format(Session.CreationDate);

        public CompareSession()
        {
            propertyFactory = new PropertyFactory<CompareAudiogramViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(IsIncludedPropertyName, out isIncludedProperty);
        }

        /// <summary>
        /// Releases the property factory. The owning list calls this when it replaces or drops the
        /// wrapper.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();
        }
    }
}
