/*
 * Shared base for the otoscopy dialog services. Subclasses implement ShowDialog and use the
 * helpers here either to fetch the current session's test for one ear or to build a blank test. A
 * blank test carries placeholder instrument text and six image details, each holding a transparent
 * placeholder image.
 */
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuite.Util;
using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;
using System;
using System.Collections.Generic;
using MainOfficeModel = ValbeLia.IxtadorSuite.Domain.ModelEntities.MainOffice;
using TestUtil = ValbeLia.IxtadorSuiteCore.Util.TestUtil;

namespace ValbeLia.IxtadorSuite.Source.Services
{
    public abstract class OtoscopyTestServiceBase : IDialogService
    {
        /// <summary>
        /// Subclasses use these values as both the starting size and the minimum size of the
        /// dialog.
        /// </summary>
        protected const int MinimumWindowHeight = 1056;
        protected const int MinimumWindowWidth = 1355;
        /// <summary>
        /// Size passed to the transparent placeholder image that each blank detail receives.
        /// </summary>
        private const int DefaultImageHeight = 128;
        private const int DefaultImageWidth = 128;

        public abstract bool ShowDialog();

        protected Otoscopy GetSessionOtoscopyTest(Ear ear)
        {
            // Matches the session's otoscopy tests by ear; what is returned when no test matches
            // is up to TestUtil.Find.
            return TestUtil.Find(MainOfficeModel.Instance.Session.Tests, (Otoscopy t) => t.Ear.Equals(ear));
        }

        protected Otoscopy CreateOtoscopyTest(Ear ear)
        {
            // Both instrument fields get the same placeholder phrase, and the six details are
            // built for the same ear as the test.
            var otoscopyTest = new Otoscopy
            {
                Ear = ear,
                CreationDate = DateTime.Now,
                InstrumentDescription = new ShortText(Resources.AlviNoName),
                InstrumentSerialNumber = new ShortText(Resources.AlviNoName),
                OtoscopyDetails = CreateOtoscopyDetails(ear)
            };
            return otoscopyTest;
        }

        private IEnumerable<OtoscopyDetail> CreateOtoscopyDetails(Ear ear)
        {
            // The last two labels come from the video otoscope configuration instead of resources,
            // so they can change with that configuration.
            var videoOtoscopeConfiguration = Configuration.Instance.VideoOtoscopeConfiguration;
            // The order is fixed: two canal details, two outer ear details, then the two other
            // details.
            return new List<OtoscopyDetail>
            {
                CreateOtoscopyDetail(ear, global::ValbeLia.IxtadorOtoscopy.Domain.Model.ImageType.Canal1, Resources.Canal1Phrase),
                CreateOtoscopyDetail(ear, global::ValbeLia.IxtadorOtoscopy.Domain.Model.ImageType.Canal2, Resources.Canal2Phrase),
                CreateOtoscopyDetail(ear, global::ValbeLia.IxtadorOtoscopy.Domain.Model.ImageType.OuterEar1, Resources.OuterEar1Phrase),
                CreateOtoscopyDetail(ear, global::ValbeLia.IxtadorOtoscopy.Domain.Model.ImageType.OuterEar2, Resources.OuterEar2Phrase),
                CreateOtoscopyDetail(ear, global::ValbeLia.IxtadorOtoscopy.Domain.Model.ImageType.Other1, videoOtoscopeConfiguration.Other1),
                CreateOtoscopyDetail(ear, global::ValbeLia.IxtadorOtoscopy.Domain.Model.ImageType.Other2, videoOtoscopeConfiguration.Other2),
            };
        }

        private OtoscopyDetail CreateOtoscopyDetail(Ear ear, global::ValbeLia.IxtadorOtoscopy.Domain.Model.ImageType imageType, string label)
        {
            // Each detail reads DateTime.Now on its own, so its timestamp can differ slightly from
            // the test's and from the other details' timestamps; comments start empty.
            return new OtoscopyDetail
            {
                Ear = ear,
                ImageType = imageType,
                Label = label,
                Image = TransparentImageUtil.CreateTransparentImageString(DefaultImageHeight, DefaultImageWidth),
                TimeStamp = DateTime.Now,
                Comments = string.Empty
            };
        }
    }
}
