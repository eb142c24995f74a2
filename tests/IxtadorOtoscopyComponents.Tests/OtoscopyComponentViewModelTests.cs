/*
 * Checks that the otoscopy view model picks one matching detail out of the session's otoscopy
 * tests. It is built from a graph configuration that names an ear and an image type, and from the
 * session wrapped in SessionData. The Detail and ViewModelOver helpers build every case the same
 * way, so a test differs only in the session it fills and the ear and type it asks for. The second
 * test shows which values stay when nothing matches.
 */
using System;
using TestSupport;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorOtoscopy.Domain.Model;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
using ValbeLia.IxtadorOtoscopy.Properties;
using ValbeLia.IxtadorOtoscopy.Views;
using ValbeLia.IxtadorSuiteCore.Configuration;
using Xunit;

namespace IxtadorOtoscopyComponents.Tests
{
    public class OtoscopyComponentViewModelTests
    {
        /// <summary>
        /// A static constructor runs once, before the class's first test touches any member, so the
        /// registration is in place before any view model is built.
        /// </summary>
        static OtoscopyComponentViewModelTests() => MonoWpfTypes.Register();

        /// <summary>
        /// The 750 milliseconds let the first test show that fractions of a second are dropped from
        /// the shown time.
        /// </summary>
        private static readonly DateTime Taken = new DateTime(2024, 5, 6, 10, 15, 30, 750);

        private static OtoscopyDetail Detail(Ear ear, ImageType type, string label, byte image, string comments = "")
        {
            // Each image is a single byte stored as Base64, so the view model's ByteArray can be
            // compared with that one byte; every detail shares the same time stamp.
            return new OtoscopyDetail { Ear = ear, ImageType = type, Label = label, Image = Convert.ToBase64String(new[] { image }), TimeStamp = Taken, Comments = comments };
        }

        private static OtoscopyComponentViewModel ViewModelOver(Session session, Ear ear, ImageType type)
        {
            var configuration = new OtoscopyGraphConfiguration { Layout = ear, ImageType = type };
            return new OtoscopyComponentViewModel(configuration, new SessionData(session));
        }

        /// <summary>
        /// The image, label, comments and time (seconds kept, fractions dropped) come from the
        /// detail of the configured image type in the test of the configured ear.
        /// </summary>
        [Fact]
        public void ShowsTheImageOfTheConfiguredEarAndType()
        {
            var session = new Session();
            session.Add(new Otoscopy { Ear = Ear.Right, OtoscopyDetails = new[] { Detail(Ear.Right, ImageType.Other2, "Right drum", 1, "dull") } });
            // The right ear also has an Other2 detail (byte 1) and the left has a Canal1 detail
            // (byte 2), so getting byte 3 proves that both the ear and the type were matched.
            session.Add(new Otoscopy { Ear = Ear.Left, OtoscopyDetails = new[] { Detail(Ear.Left, ImageType.Canal1, "Left canal", 2, "wax"), Detail(Ear.Left, ImageType.Other2, "Left drum", 3, "red") } });

            var viewModel = ViewModelOver(session, Ear.Left, ImageType.Other2);

            Assert.Equal(new byte[] { 3 }, viewModel.VideoOtoscopyViewModel.ByteArray);
            Assert.Equal("Left drum", viewModel.ImageType);
            // The shown comments are the resource phrase followed directly by the detail's
            // comments, with nothing between them.
            Assert.Equal(Resource.CommentsPhrase + "red", viewModel.Comments);
            Assert.Equal(new DateTime(2024, 5, 6, 10, 15, 30), viewModel.ImageDateTime);
        }

        /// <summary>
        /// Without a test of the configured ear the defaults stay: no image, the type's moniker,
        /// the bare comments phrase and today.
        /// </summary>
        [Fact]
        public void KeepsTheDefaultsWhenTheConfiguredEarHasNoTest()
        {
            var session = new Session();
            // Only the right ear has a test; its Canal2 detail must not be borrowed when the left
            // ear is configured.
            session.Add(new Otoscopy { Ear = Ear.Right, OtoscopyDetails = new[] { Detail(Ear.Right, ImageType.Canal2, "Right canal", 1, "wax") } });

            var viewModel = ViewModelOver(session, Ear.Left, ImageType.Canal2);

            Assert.Null(viewModel.VideoOtoscopyViewModel.ByteArray);
            // With no match the image type falls back to the enum value's name rather than a
            // label.
            Assert.Equal("Canal2", viewModel.ImageType);
            Assert.Equal(Resource.CommentsPhrase, viewModel.Comments);
            Assert.Equal(DateTime.Today, viewModel.ImageDateTime);
        }
    }
}
