/*
 * Wraps MessageBoxUtil.ShowQuestion with callbacks. A caller sets Message, Title, Owner, Yes and
 * optionally No, then calls one of the Show methods. Each method picks the button set, runs Yes on
 * OK or Yes, runs No (if set) on No or None, and reports the outcome. The properties can only be
 * read inside the class and keep their values between calls, so an instance reuses whatever was
 * last set.
 */
using System;
using System.Windows;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCore.Util;
using Ixtador.Wpf.Util;

namespace Ixtador.Wpf.Services {
	public class MessageBoxService : IMessageBoxService {
		public string Message { private get; set; }
		public Action Yes { private get; set; }
		public Action No { private get; set; }

		public Window Owner { private get; set; }
		public string Title { private get; set; }

		/// <summary>
		/// Without Yes nothing is shown and false is returned. Having No chooses YesNo, otherwise
		/// only OK is offered. ShowQuestion returns None for a null or empty Message without
		/// showing a window, so such a call runs No at once and returns false.
		/// </summary>
		public bool ShowDialog() {

			if (Yes == null) {
				return false;
			}

			var messageBoxButton = No == null ? MessageBoxButton.OK : MessageBoxButton.YesNo;
			var result = MessageBoxUtil.ShowQuestion(Message, messageBoxButton, Owner, Title);
			if (result == MessageBoxResult.OK || result == MessageBoxResult.Yes) {
				Yes();
			}
			else if (result == MessageBoxResult.No || result == MessageBoxResult.None) {
				if (No != null) {
					No();
				}
			}
			return ObjectUtil.EqualsOneOf(result, MessageBoxResult.OK, MessageBoxResult.Yes);
		}
		/// <summary>
		/// Same flow as ShowDialog(), but the caller's button set is used as given.
		/// </summary>
		public bool ShowDialog(MessageBoxButton buttonOption) {

			if (Yes == null) {
				return false;
			}

			var result = MessageBoxUtil.ShowQuestion(Message, buttonOption, Owner, Title);
			if (result == MessageBoxResult.OK || result == MessageBoxResult.Yes) {
				Yes();
			}
			else if (result == MessageBoxResult.No || result == MessageBoxResult.None) {
				if (No != null) {
					No();
				}
			}
			return ObjectUtil.EqualsOneOf(result, MessageBoxResult.OK, MessageBoxResult.Yes);
		}
		
		/// <summary>
		/// Adds a Cancel button. A Cancel result runs neither callback and is returned as is, like
		/// the Cancel returned when Yes is missing.
		/// </summary>
		public MessageBoxResult ShowDialogWithCancel() {

			if (Yes == null) {
				return MessageBoxResult.Cancel;
			}

			var messageBoxButton = No == null ? MessageBoxButton.OKCancel : MessageBoxButton.YesNoCancel;
			var result = MessageBoxUtil.ShowQuestion(Message, messageBoxButton, Owner, Title);
			if (result == MessageBoxResult.OK || result == MessageBoxResult.Yes) {
				Yes();
			}
			else if (result == MessageBoxResult.No || result == MessageBoxResult.None) {
				if (No != null) {
					No();
				}
			}
			return result;
		}

		/// <summary>
		/// Never runs No, even when it is set.
		/// </summary>
		public MessageBoxResult ShowDialogWithOkOnly() {

			if (Yes == null) {
				return MessageBoxResult.Cancel;
			}

			var result = MessageBoxUtil.ShowQuestion(Message, MessageBoxButton.OK, Owner, Title);
			if (result == MessageBoxResult.OK || result == MessageBoxResult.Yes) {
				Yes();
			}
			return result;
		}
	}
}
