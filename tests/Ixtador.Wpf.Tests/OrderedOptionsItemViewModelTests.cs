/*
 * Tests the ordered-options view model. It splits options into a select list and a choice list and
 * moves highlighted entries between and within them through commands. Save writes the selection
 * and positions back into the options object. Columns supplies four options as (selected, name,
 * position): Name at 2 and Date at 1 are selected, and Room and Tester are unselected at -1. Its
 * label, tooltip and missing-option hooks do nothing. Create wraps Columns in a configuration item
 * and builds the view model through the same factory a configuration uses. The last tests cover
 * the plain options view model and the label placeholder.
 */
using System.Collections.Generic;
using System.Linq;
using Ixtador.Wpf.Model;
using TestSupport;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using Xunit;

namespace Ixtador.Wpf.Tests
{
    public class OrderedOptionsItemViewModelTests
    {
        static OrderedOptionsItemViewModelTests() => MonoWpfTypes.Register();

        public class Columns : OrderedOptionsBase
        {
            public Columns()
            {
                // Name is added first but has position 2, so the select list, in position order,
                // shows Date before Name.
                options.Add(new OrderedOption(true, "Name", 2));
                options.Add(new OrderedOption(true, "Date", 1));
                // -1 is the position of an unselected option, and Save writes it back for removed
                // options too.
                options.Add(new OrderedOption(false, "Room", -1));
                options.Add(new OrderedOption(false, "Tester", -1));
            }

            public override IEnumerable<OrderedOption> OrderedOptions => options;
            public override IEnumerable<Option> Options => options;
            /// <summary>
            /// The empty overrides leave every label unset, which the placeholder test relies on.
            /// </summary>
            protected override void SetOptionLabels() { }
            protected override void SetOptionTooltips() { }
            protected override void CheckMissingOptions() { }
        }

        private static OrderedOptionsItemViewModel<Columns> Create(Columns columns)
        {
            // The owner object is null and the item holds this Columns instance, so Save is
            // checked against the same object.
            var item = new OrderedOptionsConfigurationItem<object, Columns>(null, columns, "Columns", "Columns shown");
            return (OrderedOptionsItemViewModel<Columns>)ConfigurationItemViewModel.CreateConfigurationItemViewModel(item);
        }

        private static string[] Names(IEnumerable<OrderedOptionViewModel> options) => options.Select(o => o.Name).ToArray();

        private static OrderedOptionViewModel Find(IEnumerable<OrderedOptionViewModel> options, string name) => options.Single(o => o.Name == name);

        [Fact]
        public void AddRemoveAndMoveThenSaveWritesSelectionAndPositions()
        {
            var columns = new Columns();
            var viewModel = Create(columns);
            Assert.Equal(new[] { "Date", "Name" }, Names(viewModel.SelectList));
            Assert.Equal(new[] { "Room", "Tester" }, Names(viewModel.ChoiceList));
            Assert.False(viewModel.IsChanged());

            // Added options join the end of the select list and removed ones the end of the choice
            // list: Tester after Name, Date after Room.
            viewModel.SelectedChoicesToAdd.Add(Find(viewModel.ChoiceList, "Tester"));
            viewModel.AddOptionCommand.Execute(null);
            viewModel.SelectedChoicesToRemove.Add(Find(viewModel.SelectList, "Date"));
            viewModel.RemoveOptionCommand.Execute(null);
            Assert.Equal(new[] { "Name", "Tester" }, Names(viewModel.SelectList));
            Assert.Equal(new[] { "Room", "Date" }, Names(viewModel.ChoiceList));

            // The earlier highlight is cleared so that only Tester is highlighted when the move
            // commands are checked.
            viewModel.SelectedChoicesToRemove.Clear();
            viewModel.SelectedChoicesToRemove.Add(Find(viewModel.SelectList, "Tester"));
            viewModel.SelectedSelect = Find(viewModel.SelectList, "Tester");
            // Tester is last in the select list, so it cannot move down.
            Assert.False(viewModel.MoveOptionDownCommand.CanExecute(null));
            viewModel.MoveOptionUpCommand.Execute(null);
            Assert.Equal(new[] { "Tester", "Name" }, Names(viewModel.SelectList));
            Assert.True(viewModel.IsChanged());

            viewModel.Save();

            // Saved positions are 1-based in select-list order (Tester 1, Name 2), and the removed
            // Date gets -1.
            var byName = columns.OrderedOptions.ToDictionary(o => o.Name);
            Assert.Equal(1, byName["Tester"].Position);
            Assert.Equal(2, byName["Name"].Position);
            Assert.Equal(-1, byName["Date"].Position);
            Assert.Equal(new[] { "Name", "Tester" }, columns.OrderedOptions.Where(o => o.IsSelected).Select(o => o.Name).OrderBy(n => n));
            viewModel.ResetIsChanged();
            Assert.False(viewModel.IsChanged());
        }

        [Fact]
        public void CommandsNeedAHighlightAndMovesStopAtTheEnds()
        {
            var viewModel = Create(new Columns());
            var raised = 0;
            // Highlighting a choice should raise CanExecuteChanged exactly once, which lets a
            // bound button re-query.
            viewModel.AddOptionCommand.CanExecuteChanged += (s, e) => raised++;
            Assert.False(viewModel.AddOptionCommand.CanExecute(null));
            Assert.False(viewModel.RemoveOptionCommand.CanExecute(null));

            viewModel.SelectedChoicesToAdd.Add(Find(viewModel.ChoiceList, "Room"));
            Assert.True(viewModel.AddOptionCommand.CanExecute(null));
            Assert.Equal(1, raised);

            viewModel.SelectedChoicesToRemove.Add(Find(viewModel.SelectList, "Date"));
            viewModel.SelectedSelect = Find(viewModel.SelectList, "Date");
            // Date is first, so up is disabled and down is enabled.
            Assert.False(viewModel.MoveOptionUpCommand.CanExecute(null));
            Assert.True(viewModel.MoveOptionDownCommand.CanExecute(null));
            viewModel.MoveOptionDownCommand.Execute(null);
            Assert.Equal(new[] { "Name", "Date" }, Names(viewModel.SelectList));
            Assert.False(viewModel.MoveOptionDownCommand.CanExecute(null));

            // With Name also highlighted for removal, up is expected to be disabled although the
            // selected Date is no longer first.
            viewModel.SelectedChoicesToRemove.Add(Find(viewModel.SelectList, "Name"));
            Assert.False(viewModel.MoveOptionUpCommand.CanExecute(null));
        }

        [Fact]
        public void AnOptionToggledThenSavedAndResetIsNoLongerChanged()
        {
            var columns = new Columns();
            // The plain options view model exposes each option through Item.Value.Items, and
            // toggling Room there marks it changed.
            var viewModel = (OptionsItemViewModel)ConfigurationItemViewModel.CreateConfigurationItemViewModel(new OptionsConfigurationItem<object, Columns>(null, columns, "Columns", "Columns shown"));
            viewModel.Item.Value.Items.Single(item => item.Value.Name == "Room").IsSelected = true;
            Assert.True(viewModel.IsChanged());

            viewModel.Save();
            viewModel.ResetIsChanged();

            Assert.True(columns.Options.Single(o => o.Name == "Room").IsSelected);
            Assert.False(viewModel.IsChanged());
        }

        [Fact]
        public void AnOptionWithoutLabelShowsThePlaceholder()
        {
            var viewModel = Create(new Columns());
            // Columns never sets labels, so Room shows the placeholder for a missing label.
            Assert.Equal("*---*", Find(viewModel.ChoiceList, "Room").Label);
        }
    }
}
