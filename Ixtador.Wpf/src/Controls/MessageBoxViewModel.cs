/*
 * View model for a message box: it holds the fixed image and button set, a changeable message and
 * the user's result. The button set drives which buttons the view shows. Message and result are
 * kept in properties made by a property factory that is tied to the base view model's change
 * handler. Reset clears both, so one instance can be shown again. Dispose releases the base and
 * then the factory.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace Ixtador.Wpf.Controls
{
    /// <summary>
    /// Model of the message box views: the message, the image and buttons asked for, and the
    /// button the user chose (None until one is chosen).
    /// </summary>
    public class MessageBoxViewModel : ViewModel
    {
        private readonly Property<string> messageProperty;
        private readonly Property<MessageBoxResult> messageBoxResultProperty;
        private readonly PropertyFactory<MessageBoxViewModel> propertyFactory;

        /// <summary>
        /// Image and Button are fixed here; the two changeable values are made through the factory,
        /// and the result starts at None.
        /// </summary>
        public MessageBoxViewModel(MessageBoxImage image, MessageBoxButton button)
        {
            Image = image;
            Button = button;
            propertyFactory = new PropertyFactory<MessageBoxViewModel>(new PropertyChangedEventHandler(OnPropertyChangedEvent));
            // The name fields are static initializers, so they are set before any instance
            // constructor reads them here.
            propertyFactory.CreateProperty(MessagePropertyName, out messageProperty);
            propertyFactory.CreateProperty(MessageBoxResultPropertyName, out messageBoxResultProperty, MessageBoxResult.None);
        }

        public MessageBoxImage Image { get; }

        public MessageBoxButton Button { get; }

        /// <summary>
        /// For YesNoCancel, IsOkVisible is false while IsYesNoVisible and IsCancelVisible are true;
        /// for OK only IsOkVisible is true.
        /// </summary>
        public bool IsOkVisible => Button == MessageBoxButton.OK || Button == MessageBoxButton.OKCancel;

        public bool IsYesNoVisible => Button == MessageBoxButton.YesNo || Button == MessageBoxButton.YesNoCancel;

        public bool IsCancelVisible => Button == MessageBoxButton.OKCancel || Button == MessageBoxButton.YesNoCancel;

        public string Message
        {
            get { return messageProperty.Value; }
            set { messageProperty.Value = value; }
        }

        public MessageBoxResult MessageBoxResult
        {
            get { return messageBoxResultProperty.Value; }
            set { messageBoxResultProperty.Value = value; }
        }

        /// <summary>
        /// Empties the message and forgets the choice, so a view shown again starts afresh.
        /// </summary>
        public void Reset()
        {
            Message = null;
            MessageBoxResult = MessageBoxResult.None;
        }

        /// <summary>
        /// The names come from lambda expressions rather than string literals, so renaming a
        /// property keeps them in step.
        /// </summary>
        public static readonly string MessagePropertyName = GetPropertyName(x => x.Message);
        public static readonly string MessageBoxResultPropertyName = GetPropertyName(x => x.MessageBoxResult);

        private static string GetPropertyName(Expression<Func<MessageBoxViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        public override void Dispose()
        {
            // The base is disposed first and the property factory last.
            base.Dispose();
            propertyFactory.Dispose();
        }
    }
}
