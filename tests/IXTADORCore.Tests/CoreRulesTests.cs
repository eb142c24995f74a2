using TestSupport;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCore.Util;
using Xunit;

namespace IXTADORCore.Tests
{
    public class CoreRulesTests
    {
        static CoreRulesTests() => MonoWpfEnums.Register();

        [Fact]
        public void EncryptedFileReaderReadsWhatTheWriterWrote()
        {
            var path = Path.GetTempFileName();
            try
            {
                const string text = "<Patient FirstName=\"Ann\" />\nsecond line";
                var factory = new CryptoTextReaderWriterFactory();
                using (var writer = factory.CreateTextWriter(path))
                {
                    writer.Write(text);
                }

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
        public void EnumerationsConvertByMonikerAndCompareInDeclarationOrder()
        {
            Assert.Same(AudiogramFormat.HighFrequency, Enumeration<AudiogramFormat>.Convert("HighFrequency"));
            Assert.Null(Enumeration<AudiogramFormat>.Convert("NoSuchFormat"));
            Assert.True(AudiogramFormat.StandardFrequency.CompareTo(AudiogramFormat.FullFrequency) < 0);
            Assert.Equal(AudiogramFormat.StandardFrequency, Enumeration<AudiogramFormat>.DefaultValue);
            Assert.True(AudiogramFormat.FullFrequency.EqualsOneOf(AudiogramFormat.HighFrequency, AudiogramFormat.FullFrequency));
        }

        [Fact]
        public void UnitsCompareByValueAndRefuseValuesOutOfRange()
        {
            Assert.Equal(new Hertz(1000), new Hertz(1000));
            Assert.True(new Hertz(500).CompareTo(new Hertz(1000)) < 0);
            Assert.True(new Decibel(20).CompareTo(new Decibel(-10)) > 0);

            var exception = Assert.Throws<ConstraintException>(() => new Decibel(130));
            Assert.Contains("120", exception.Message);
        }

        [Fact]
        public void ConstraintViolationIsReported()
        {
            Assert.Null(new MaximumLengthConstraint(5).Verify("short"));

            var exception = Assert.Throws<ConstraintException>(() => ConstraintUtil.Verify(new MaximumLengthConstraint(5), "too long"));

            Assert.Equal(string.Format(ValbeLia.IxtadorCore.Properties.Resources.MaximumLengthViolation, 5), exception.Violations.Single().ToString().TrimEnd());
        }

        [Fact]
        public void MapperLooksUpBothWaysAndSharedMappersSurviveDispose()
        {
            var mapper = new Mapper<AudiogramFormat, string>(AudiogramFormat.AudiogramFormatTuples) { CanDispose = false };

            Assert.Equal("HighFrequency", mapper.Lookup(AudiogramFormat.HighFrequency));
            Assert.Same(AudiogramFormat.FullFrequency, mapper.Lookup("FullFrequency"));
            Assert.Null(mapper.Lookup("Unknown"));
            Assert.Null(mapper.Lookup((AudiogramFormat)null));
            mapper.Dispose();
            Assert.Equal(3, mapper.Keys.Count());

            var owned = new Mapper<AudiogramFormat, string>(AudiogramFormat.AudiogramFormatTuples);
            owned.Dispose();
            Assert.Empty(owned.Keys);
        }

        [Fact]
        public void NumbersParseInvariantWhateverTheCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.True(ParseUtil.TryParseDouble("2.5", out var d));
                Assert.Equal(2.5, d);
                Assert.True(ParseUtil.TryParseDecimal("-0.75", out var m));
                Assert.Equal(-0.75m, m);
                Assert.False(ParseUtil.TryParseInt("12a", out _));
                Assert.Equal(0, ParseUtil.TryParseDouble("n/a"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void CollectionPassesOnChangesOfItsCurrentItemsOnly()
        {
            var kept = new ValbeLia.IxtadorCore.Framework.Property.ValueHolder<int>(1);
            var removed = new ValbeLia.IxtadorCore.Framework.Property.ValueHolder<int>(2);
            var collection = new ObservableCollectionEx<ValbeLia.IxtadorCore.Framework.Property.ValueHolder<int>>();
            var resets = 0;
            collection.CollectionChanged += (s, e) => resets++;
            var senders = new List<object>();
            collection.ItemPropertyChanged += (s, e) => senders.Add(s);

            collection.AddRange(new[] { kept, removed });
            collection.Remove(removed);
            kept.Value = 0;
            removed.Value = 0;

            Assert.Equal(2, resets);
            Assert.Equal(new object[] { kept }, senders);
        }

        [Fact]
        public void ObjectFactoryAsksLinkedFactoriesOnlyWhenItsOwnCannotBuild()
        {
            var linked = new ObjectFactory();
            linked.Add("Hertz", source => new Hertz(125));
            var factory = new ObjectFactory();
            factory.Add(linked);
            var source = new ObjectSource(new ValbeLia.IxtadorCore.Xml.XmlDeserializer(System.Xml.Linq.XElement.Parse("<Hertz Value=\"250\" />")), factory);

            Assert.True(factory.Deserialize(source, out Hertz fromLinked));
            Assert.Equal(new Hertz(125), fromLinked);

            factory.Add("Hertz", s => new Hertz(s));
            Assert.True(factory.Deserialize(source, out Hertz own));
            Assert.Equal(new Hertz(250), own);
        }
    }
}
