using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorOtoscopy.Domain.Model
{
    /// <summary>
    /// The slots of an otoscopy test: two canal images, two outer-ear images and two other images
    /// per ear. Declaration order is the order the images are shown and sorted in.
    /// </summary>
    public sealed class ImageType : Enumeration<ImageType>
    {
        public static readonly ImageType Canal1;
        public static readonly ImageType Canal2;
        public static readonly ImageType OuterEar1;
        public static readonly ImageType OuterEar2;
        public static readonly ImageType Other1;
        public static readonly ImageType Other2;

        /// <summary>
        /// Pairs each image type with its Moniker, for the report configuration's image choice.
        /// </summary>
        public static readonly List<Tuple<ImageType, string>> ImageTuples;

        static ImageType()
        {
            Canal1 = new ImageType("Canal1", "Canal 1");
            Canal2 = new ImageType("Canal2", "Canal 2");
            OuterEar1 = new ImageType("OuterEar1", "Outer Ear 1");
            OuterEar2 = new ImageType("OuterEar2", "Outer Ear 2");
            Other1 = new ImageType("Other1", "Other 1");
            Other2 = new ImageType("Other2", "Other 2");

            ImageTuples = new List<Tuple<ImageType, string>>
            {
                new Tuple<ImageType, string>(Canal1, Canal1.Moniker),
                new Tuple<ImageType, string>(Canal2, Canal2.Moniker),
                new Tuple<ImageType, string>(OuterEar1, OuterEar1.Moniker),
                new Tuple<ImageType, string>(OuterEar2, OuterEar2.Moniker),
                new Tuple<ImageType, string>(Other1, Other1.Moniker),
                new Tuple<ImageType, string>(Other2, Other2.Moniker)
            };

            DefaultValue = Canal1;
        }

        private ImageType(string moniker, string linguaFranca) : base(moniker, linguaFranca) { }
    }
}
