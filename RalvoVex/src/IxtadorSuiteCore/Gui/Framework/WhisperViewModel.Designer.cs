using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using Ixtador.Wpf.Controls;
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace ValbeLia.IxtadorSuiteCore.Gui.Framework
{
    /// <summary>
    /// Model of the Whisper.
    /// </summary>
    public class WhisperViewModel : ViewModel
    {
        private readonly Property<string> messageProperty;
        private readonly Property<bool?> completionStatusProperty;
        private PropertyFactory<WhisperViewModel> propertyFactory;
        public WhisperViewModel(string message)
        {
                propertyFactory = new PropertyFactory<WhisperViewModel>(new PropertyChangedEventHandler(OnPropertyChangedEvent));
                propertyFactory.CreateProperty(MessagePropertyName, out messageProperty, message);
                propertyFactory.CreateProperty(CompletionStatusPropertyName, out completionStatusProperty);
        }


        public string Message
        {
            get { return this.messageProperty.Value; }
        }

        public bool? CompletionStatus
        {
            get { return this.completionStatusProperty.Value; }
        }
        public static readonly string CompletionStatusPropertyName = GetPropertyName(x => x.CompletionStatus);
        public static readonly string MessagePropertyName = GetPropertyName(x => x.Message);
        private static string GetPropertyName(Expression<Func<WhisperViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }
        public override void Dispose()
        {
            base.Dispose();
            this.propertyFactory.Dispose();
        }
    }
}
