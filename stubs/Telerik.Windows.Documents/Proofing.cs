// Stand-in for Telerik UI for WPF's spell checking (namespace Telerik.Windows.Documents.Proofing) and
// rich text box context menu (Telerik.Windows.Controls.RichTextBoxUI), not served here. Spelling is
// checked by WPF's own checker; a RadDictionary is a word list (one word a line) that is added to the
// box's custom dictionaries. The context menu offers the clipboard commands and the suggestions for the
// spelling error at the caret, in groups that a Showing handler may change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Telerik.Windows.Controls.RichTextBoxUI.Menus;
using ContextMenuEventArgs = Telerik.Windows.Controls.RichTextBoxUI.Menus.ContextMenuEventArgs;

namespace Telerik.Windows.Documents.Proofing
{
    /// <summary>The words of one language.</summary>
    public class RadDictionary
    {
        internal List<string> Words { get; } = new List<string>();

        /// <summary>Reads a word list, one word a line.</summary>
        public void Load(Stream stream)
        {
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length > 0)
                    {
                        Words.Add(line.Trim());
                    }
                }
            }
        }
    }

    public interface ISpellChecker
    {
    }

    /// <summary>Adds dictionaries to a rich text box's spell checking.</summary>
    public class DocumentSpellChecker : ISpellChecker
    {
        private readonly TextBoxBase owner;

        internal DocumentSpellChecker(TextBoxBase owner)
        {
            this.owner = owner;
        }

        /// <summary>Makes the words of <paramref name="dictionary"/> known for <paramref name="culture"/>.</summary>
        public void AddDictionary(RadDictionary dictionary, CultureInfo culture)
        {
            var path = Path.Combine(Path.GetTempPath(), "IxtadorSpelling_" + Guid.NewGuid().ToString("N") + ".lex");
            File.WriteAllLines(path, new[] { "#LID " + culture.LCID }.Concat(dictionary.Words));
            SpellCheck.GetCustomDictionaries(owner).Add(new Uri(path));
        }

        /// <summary>The word lists added so far; clearing it forgets them.</summary>
        public System.Collections.IList DictionaryList => SpellCheck.GetCustomDictionaries(owner);
    }
}

namespace Telerik.Windows.Controls.RichTextBoxUI
{
    /// <summary>The context menu of a rich text box.</summary>
    public class ContextMenu : System.Windows.Controls.ContextMenu
    {
        private readonly RichTextBox owner;

        internal ContextMenu(RichTextBox owner)
        {
            this.owner = owner;
        }

        /// <summary>Raised before the menu opens, with its groups.</summary>
        public event EventHandler<ContextMenuEventArgs> Showing;

        protected override void OnOpened(RoutedEventArgs e)
        {
            var groups = new List<ContextMenuGroup>();
            var error = owner.GetSpellingError(owner.CaretPosition);
            if (error != null)
            {
                var spelling = new ContextMenuGroup(ContextMenuGroupType.SpellCheckingCommands);
                foreach (var suggestion in error.Suggestions)
                {
                    spelling.Add(new MenuItem { Header = suggestion, Command = EditingCommands.CorrectSpellingError, CommandParameter = suggestion, CommandTarget = owner });
                }
                groups.Add(spelling);
            }
            var clipboard = new ContextMenuGroup(ContextMenuGroupType.ClipboardCommands);
            foreach (var command in new[] { ApplicationCommands.Cut, ApplicationCommands.Copy, ApplicationCommands.Paste })
            {
                clipboard.Add(new MenuItem { Header = command.Text, Command = command, CommandTarget = owner });
            }
            groups.Add(clipboard);
            var args = new ContextMenuEventArgs(groups);
            Showing?.Invoke(this, args);
            Items.Clear();
            foreach (var group in args.ContextMenuGroupCollection)
            {
                if (Items.Count > 0)
                {
                    Items.Add(new Separator());
                }
                foreach (var item in group)
                {
                    Items.Add(item);
                }
            }
            base.OnOpened(e);
        }
    }
}

namespace Telerik.Windows.Controls.RichTextBoxUI.Menus
{
    public enum ContextMenuGroupType
    {
        SpellCheckingCommands,
        ClipboardCommands
    }

    /// <summary>Menu items of one kind.</summary>
    public class ContextMenuGroup : List<MenuItem>
    {
        public ContextMenuGroup(ContextMenuGroupType type)
        {
            Type = type;
        }

        public ContextMenuGroupType Type { get; }
    }

    public class ContextMenuEventArgs : EventArgs
    {
        public ContextMenuEventArgs(List<ContextMenuGroup> groups)
        {
            ContextMenuGroupCollection = groups;
        }

        public List<ContextMenuGroup> ContextMenuGroupCollection { get; }
    }
}
