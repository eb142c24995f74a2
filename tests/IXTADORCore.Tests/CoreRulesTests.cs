/*
 * Checks core library rules in independent xunit facts. The rules covered are encrypted text round
 * trips and file encryption, sorting, norm points, defaulted view-model properties, release of a
 * disposed view model, principal collection change tracking, equality inside hash sets,
 * enumeration conversion and ordering, unit ranges, length constraints, and object factory
 * fallback. Each fact builds its own objects, and nothing is shared between facts except the
 * one-time Mono WPF type registration. Facts that touch the disk use a temporary file and delete
 * it in a finally block, so the file is removed even when an assertion fails.
 */
using TestSupport;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCore.Util;
using Xunit;

namespace IXTADORCore.Tests
{
    public class CoreRulesTests
    {
        /// <summary>
        /// A static constructor runs once, before the first instance is made. Xunit makes a new
        /// instance for every fact, so the registration always comes before any test in this class
        /// runs.
        /// </summary>
        static CoreRulesTests() => MonoWpfTypes.Register();

        [Fact]
        public void EncryptedFileReaderReadsWhatTheWriterWrote()
        {
            // GetTempFileName creates an empty file on disk. The encrypting writer then writes
            // over that file.
            var path = Path.GetTempFileName();
            try
            {
                // The text holds escaped quotes and a newline, so the round trip also checks that
                // a line break survives encryption and decryption.
                const string text = "<Patient FirstName=\"Ann\" />\nsecond line";
                var factory = new CryptoTextReaderWriterFactory();
                // The reader is opened only after this using block has disposed the writer.
                using (var writer = factory.CreateTextWriter(path))
                {
                    writer.Write(text);
                }

                // The raw file contents must not contain the plain first name. This shows that
                // what reached the disk is not the readable text.
                Assert.DoesNotContain("Ann", File.ReadAllText(path));
                using (var reader = factory.CreateTextReader(path))
                {
                    Assert.Equal(text, reader.ReadToEnd());
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void EncryptedWriterClosedByItsClientKeepsAllItsText()
        {
            var path = Path.GetTempFileName();
            try
            {
                const string text = "<Patient FirstName=\"Ann\" />";
                var factory = new CryptoTextReaderWriterFactory();
                // Here the writer is closed with Close, not with a using block, and the factory is
                // disposed afterwards. A separate factory instance then reads the file, so the
                // test also shows that one factory instance can read what another wrote.
                var writer = factory.CreateTextWriter(path);
                writer.Write(text);
                writer.Close();
                factory.Dispose();

                using (var reader = new CryptoTextReaderWriterFactory().CreateTextReader(path))
                {
                    Assert.Equal(text, reader.ReadToEnd());
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void EncryptingAFileWithoutAnOutputFolderWritesItBesideTheSource()
        {
            var path = Path.GetTempFileName();
            // This is the path the encrypted output is expected at: the same folder and base name,
            // with the extension changed. For example, tmp1A.tmp becomes tmp1A.ixtador.
            var encrypted = Path.ChangeExtension(path, "ixtador");
            try
            {
                File.WriteAllText(path, "<Patient FirstName=\"Ann\" />");

                // EncryptFile is given only the source path and must report success by returning
                // true.
                Assert.True(EncryptionUtil.EncryptFile(path));

                using (var reader = new CryptoTextReaderWriterFactory().CreateTextReader(encrypted))
                {
                    Assert.Equal("<Patient FirstName=\"Ann\" />", reader.ReadToEnd());
                }
            }
            finally
            {
                // Both the source file and the encrypted output are removed. File.Delete does not
                // throw when a file is missing.
                File.Delete(path);
                File.Delete(encrypted);
            }
        }

        [Fact]
        public void SortingPutsEqualItemsAndAllOthersInOrder()
        {
            // The two 1s check that items with equal keys both stay in the collection after the
            // sort.
            var collection = new SortedObservableCollection<int> { 3, 4, 1, 1 };

            // Sort takes a key selector, and here the identity key is used, so the items sort by
            // their own value.
            collection.Sort(x => x);

            Assert.Equal(new[] { 1, 1, 3, 4 }, collection);
        }

        [Fact]
        public void ANormPointKeepsTheFourValuesItIsBuiltWith()
        {
            // The leading 1000 is not checked. The four values after it must come back in the same
            // order, both as P1 to P4 and as Values.
            var point = new WideBandNormDataPoint(1000, 1, 2, 3, 4);

            Assert.Equal(new[] { 1.0, 2, 3, 4 }, new[] { point.P1, point.P2, point.P3, point.P4 });
            Assert.Equal(new[] { 1.0, 2, 3, 4 }, point.Values);
        }

        [Fact]
        public void ADefaultedViewModelPropertyWithoutAProviderShowsItsLocalValue()
        {
            // The final argument, 5, is the local value that the view-model property must show.
            var defaulted = new DefaultedProperty<int>("Size", null, null, false, 5);
            var property = new DefaultedViewModelProperty<int>("Size", defaulted, "Size", "Size");

            Assert.Equal(5, property.Value);
            // A value written through the view-model property must be the one read back through
            // it.
            property.Value = 7;
            Assert.Equal(7, property.Value);
        }

        /// <summary>
        /// A view model that, in its constructor, binds a routed command to one of its own instance
        /// methods through RegisterClassCommandBinding. The collection test below needs this exact
        /// case.
        /// </summary>
        private class Dialog : ViewModel
        {
            public Dialog()
            {
                RegisterClassCommandBinding(typeof(Dialog), new System.Windows.Input.RoutedCommand(), OkExecuted);
            }

            private void OkExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
            {
            }
        }

        /// <summary>
        /// NoInlining keeps the dialog in this method's own stack frame. Once the method returns,
        /// no local in the test method can still hold a strong reference to the dialog when the
        /// garbage collector runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WeakReference OpenAndDisposeDialog()
        {
            var dialog = new Dialog();
            dialog.Dispose();
            // Only a weak reference leaves the method, so the dialog can be collected if nothing
            // else holds it.
            return new WeakReference(dialog);
        }

        [Fact]
        public void ADisposedViewModelIsNotKeptByItsClassCommandBinding()
        {
            var dialog = OpenAndDisposeDialog();

            // The sequence is collect, wait for finalizers, then collect again. The second
            // collection also reclaims objects that stayed alive only until their finalizers had
            // run.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            // IsAlive is false only if nothing still holds the disposed dialog, and that includes
            // the class command binding registered for its type.
            Assert.False(dialog.IsAlive);
        }

        /// <summary>
        /// The smallest possible implementation of IPrincipalCollectionValue. OnDelete is never
        /// raised here.
        /// </summary>
        private class Entry : IPrincipalCollectionValue<Entry>
        {
            public event Action<Entry> OnDelete;
        }

        [Fact]
        public void AddingToAPrincipalCollectionCountsAsAChange()
        {
            var property = new PrincipalCollectionProperty<Entry>("Entries", new System.Collections.ObjectModel.ObservableCollection<Entry>());
            var raised = new List<string>();
            property.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            // The entry is added to the inner ObservableCollection through Value, not through the
            // property itself.
            property.Value.Add(new Entry());

            Assert.True(property.IsChanged());
            // Single requires exactly one PropertyChanged event for the one add.
            Assert.Single(raised);
        }

        [Fact]
        public void OptionsAndConfigurationPropertiesEqualByNameAreFoundInAHashSet()
        {
            // Each set is queried with a newly built instance. Contains can only succeed if Equals
            // and GetHashCode both go by the name or the moniker, not by reference.
            Assert.Contains(new Option("Right"), new HashSet<Option> { new Option("Right") });
            Assert.Contains(new ConfigurationProperty { PropertyMoniker = "Title" }, new HashSet<ConfigurationProperty> { new ConfigurationProperty { PropertyMoniker = "Title" } });
        }

        [Fact]
        public void EnumerationsConvertByMonikerAndCompareInDeclarationOrder()
        {
            // Same requires that Convert return the shared static instance for a known moniker. An
            // unknown moniker yields null instead of an exception.
            Assert.Same(AudiogramFormat.HighFrequency, Enumeration<AudiogramFormat>.Convert("HighFrequency"));
            Assert.Null(Enumeration<AudiogramFormat>.Convert("NoSuchFormat"));
            // StandardFrequency must sort before FullFrequency, and it is also the asserted
            // default value.
            Assert.True(AudiogramFormat.StandardFrequency.CompareTo(AudiogramFormat.FullFrequency) < 0);
            Assert.Equal(AudiogramFormat.StandardFrequency, Enumeration<AudiogramFormat>.DefaultValue);
            Assert.True(AudiogramFormat.FullFrequency.EqualsOneOf(AudiogramFormat.HighFrequency, AudiogramFormat.FullFrequency));
        }

        [Fact]
        public void UnitsCompareByValueAndRefuseValuesOutOfRange()
        {
            // Two separately built Hertz values of 1000 must be equal.
            Assert.Equal(new Hertz(1000), new Hertz(1000));
            Assert.True(new Hertz(500).CompareTo(new Hertz(1000)) < 0);
            // 20 dB must rank above -10 dB, so the comparison has to handle negative values.
            Assert.True(new Decibel(20).CompareTo(new Decibel(-10)) > 0);

            // Building a Decibel of 130 must throw a ConstraintException whose message cites 120.
            var exception = Assert.Throws<ConstraintException>(() => new Decibel(130));
            Assert.Contains("120", exception.Message);
        }

        [Fact]
        public void AMaximumLengthConstraintPassesAShortTextAndReportsALongOne()
        {
            // "short" has five characters, which equals the limit of 5, so a text exactly at the
            // limit passes and Verify returns null.
            Assert.Null(new MaximumLengthConstraint(5).Verify("short"));

            // "too long" has eight characters, more than the limit of 5. ConstraintUtil.Verify
            // throws instead of returning the violation.
            var exception = Assert.Throws<ConstraintException>(() => ConstraintUtil.Verify(new MaximumLengthConstraint(5), "too long"));

            // There must be exactly one violation, and its text, with trailing whitespace trimmed,
            // must equal the resource message formatted with 5.
            Assert.Equal(string.Format(ValbeLia.IxtadorCore.Properties.Resources.MaximumLengthViolation, 5), exception.Violations.Single().ToString().TrimEnd());
        }

        [Fact]
        public void ObjectFactoryAsksLinkedFactoriesOnlyWhenItsOwnCannotBuild()
        {
            var linked = new ObjectFactory();
            // The linked factory always builds 125 and ignores the source. Its result can
            // therefore be told apart from the 250 in the XML.
            linked.Add("Hertz", source => new Hertz(125));
            var factory = new ObjectFactory();
            factory.Add(linked);
            var source = new ObjectSource(new ValbeLia.IxtadorCore.Xml.XmlDeserializer(System.Xml.Linq.XElement.Parse("<Hertz Value=\"250\" />")), factory);

            // The outer factory has no builder of its own for Hertz yet, so the linked factory
            // answers with 125.
            Assert.True(factory.Deserialize(source, out Hertz fromLinked));
            Assert.Equal(new Hertz(125), fromLinked);

            // Once the outer factory has its own Hertz builder, the same source yields 250 from
            // the XML. The outer factory's own builder takes precedence over the linked one.
            factory.Add("Hertz", s => new Hertz(s));
            Assert.True(factory.Deserialize(source, out Hertz own));
            Assert.Equal(new Hertz(250), own);
        }
    }
}
