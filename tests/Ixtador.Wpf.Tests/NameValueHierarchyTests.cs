/*
 * Tests NameValueHierarchy trees and NameValueHierarchyModel. The cases are saving to a file and
 * reading it back, the default tree given for a missing file, the editing commands, the pair
 * list's selected views and property change tracking. Trees are built with Node, which sets name,
 * order and value and appends children in argument order. The model's commands take no parameter
 * and act on SelectedHierarchy, so most steps set it before executing. With nothing selected, or
 * at an edge of the tree, commands are expected to leave the tree as it was.
 */
using System.IO;
using System.Linq;
using Ixtador.Wpf.Model;
using TestSupport;
using Xunit;

namespace Ixtador.Wpf.Tests
{
    public class NameValueHierarchyTests
    {
        static NameValueHierarchyTests() => MonoWpfTypes.Register();

        /// <summary>
        /// Children keep argument order in Items; Order is set separately and is not taken from
        /// position.
        /// </summary>
        private static NameValueHierarchy Node(string name, int order, string value = null, params NameValueHierarchy[] children)
        {
            var node = new NameValueHierarchy { Name = name, Order = order, ValueString = value };
            foreach (var child in children)
            {
                node.Items.Add(child);
            }
            return node;
        }

        [Fact]
        public void SaveCommandWritesTheHierarchyThatDeserializeReadsBack()
        {
            // A random directory name keeps runs apart; the finally removes that directory with
            // its contents if the save created it.
            var file = new FileInfo(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Hierarchy.xml"));
            try
            {
                var model = new NameValueHierarchyModel
                {
                    StorageFile = file,
                    Hierarchy = Node("Root", 0, null,
                        Node("Speech", 1, null, Node("Masker", 1, "20"), Node("List", 2, "spondee")),
                        Node("Intensity", 2, "25")),
                };
                // DisplayName is changed after construction so that the read-back also checks it,
                // not just names and values.
                model.Hierarchy.Items[0].DisplayName = "Speech test";

                model.HierarchySaveCommand.Execute(null);
                // Reading through a fresh FileInfo for the same path.
                var loaded = NameValueHierarchyModel.Deserialize(new FileInfo(file.FullName)).Hierarchy;

                Assert.Equal("Root", loaded.Name);
                Assert.Equal(new[] { "Speech", "Intensity" }, loaded.Items.Select(i => i.Name));
                Assert.Equal("Speech test", loaded.Items[0].DisplayName);
                Assert.Equal(new[] { "20", "spondee" }, loaded.Items[0].Items.Select(i => i.ValueString));
                Assert.Equal(new[] { 1, 2 }, loaded.Items[0].Items.Select(i => i.Order));
                Assert.Equal("25", loaded.Items[1].ValueString);

                // A node's Serialize writes what NameValueHierarchy.Deserialize reads, with child
                // order kept (Masker before List).
                loaded.Serialize(file);
                Assert.Equal(new[] { "Masker", "List" }, NameValueHierarchy.Deserialize(new FileInfo(file.FullName)).Items[0].Items.Select(i => i.Name));
            }
            finally
            {
                // The directory may not exist if saving failed before creating it.
                if (file.Directory.Exists)
                {
                    file.Directory.Delete(true);
                }
            }
        }

        [Fact]
        public void AMissingFileGivesTheDefaultTree()
        {
            // No file has this random name, so the model is expected to fall back to its default
            // tree. That tree has a WrtSource of PDA under Speech and an Intensity node whose
            // first child is 20.
            var model = NameValueHierarchyModel.Deserialize(new FileInfo(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())));

            var speech = model.FindByName(model.Hierarchy, "Speech");
            Assert.Equal("PDA", model.FindByName(speech, "WrtSource").Value);
            Assert.Equal(20, model.FindByName(model.Hierarchy, "Intensity").Items[0].Value);
        }

        [Fact]
        public void EditingCommandsAddRemoveAndReorderTheSelectedNode()
        {
            var root = Node("Root", 0, null, Node("A", 1), Node("B", 2), Node("C", 3));
            var model = new NameValueHierarchyModel { Hierarchy = root };

            model.SelectedHierarchy = root.Items[2];
            // Moving C up swaps it with B. Order is then renumbered 1, 2, 3 by position, not
            // carried with the node.
            model.HierarchyMoveUpCommand.Execute(null);
            Assert.Equal(new[] { "A", "C", "B" }, root.Items.Select(i => i.Name));
            Assert.Equal(new[] { 1, 2, 3 }, root.Items.Select(i => i.Order));

            model.SelectedHierarchy = root.Items[0];
            model.HierarchyMoveDownCommand.Execute(null);
            Assert.Equal(new[] { "C", "A", "B" }, root.Items.Select(i => i.Name));

            model.SelectedHierarchy = root.Items[1];
            // Add puts one child named New under the selected A, not a sibling beside it.
            model.HierarchyAddCommand.Execute(null);
            Assert.Equal("New", root.Items[1].Items.Single().Name);

            // Remove takes out A, so the add left A selected, and selection then moves to the
            // first remaining item, C.
            model.HierarchyRemoveCommand.Execute(null);
            Assert.Equal(new[] { "C", "B" }, root.Items.Select(i => i.Name));
            Assert.Same(root.Items[0], model.SelectedHierarchy);
        }

        [Fact]
        public void MoveCommandsAtTheEdgesOfTheTreeKeepEveryNodeOnce()
        {
            var root = Node("Root", 0, null, Node("A", 1, null, Node("A1", 1)), Node("B", 2));
            var model = new NameValueHierarchyModel { Hierarchy = root };

            // Nothing is selected, so all three moves are expected to change nothing.
            model.HierarchyMoveOutCommand.Execute(null);
            model.HierarchyMoveUpCommand.Execute(null);
            model.HierarchyMoveDownCommand.Execute(null);

            model.SelectedHierarchy = root.Items[0];
            // Moving in the first child, which has no sibling before it, leaves A and its child A1
            // where they were.
            model.HierarchyMoveInCommand.Execute(null);
            Assert.Equal(new[] { "A", "B" }, root.Items.Select(i => i.Name));
            Assert.Equal("A1", root.Items[0].Items.Single().Name);

            model.SelectedHierarchy = root;
            // The root has no parent to move out to.
            model.HierarchyMoveOutCommand.Execute(null);
            Assert.Equal(new[] { "A", "B" }, root.Items.Select(i => i.Name));
        }

        [Fact]
        public void ReadingTheSelectedAndUnselectedPairsKeepsTheListsIndices()
        {
            var list = new NameValuePairList();
            list.AddRange(new[] { new NameValuePair { Name = "A" }, new NameValuePair { Name = "B", IsSelected = true }, new NameValuePair { Name = "C" } });

            Assert.Equal(new[] { "B" }, list.Selected.Select(p => p.Name));
            Assert.Equal(new[] { "A", "C" }, list.Unselected.Select(p => p.Name));
            // Index is each pair's position in the whole list (0, 1, 2), not its position within
            // the Selected or Unselected view.
            Assert.Equal(new[] { 0, 1, 2 }, list.Select(p => p.Index));
        }

        [Fact]
        public void TrackedPropertiesRecordTheirChanges()
        {
            var node = new NameValueHierarchy();
            node.Name = "Masker";
            node.DisplayName = "Masking level";
            node.Value = 20;

            // DisplayName was set but is not recorded; only Name and Value appear, in the order
            // they were set, and the second entry holds 20.
            Assert.Equal(new[] { "Name", "Value" }, node.ValueChanges.Select(c => c.Name));
            Assert.Equal(20, node.ValueChanges[1].Value);
        }
    }
}
