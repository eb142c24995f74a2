/*
 * Defines three fixed ear-side values (right, left and binaural), each with a moniker and a
 * localized phrase, and converts them to and from Ear values. The static constructor builds the
 * three values, then a tuple list pairing each with its moniker, then sets Right as the default.
 * Both conversions compare Key values, and any key that matches none of the three falls back to
 * Right.
 */
namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
    using System;
    using System.Collections.Generic;
    using IxtadorCore.Domain.Model;
    using IxtadorCore.Framework;

    public sealed class EarBinaural : Enumeration<EarBinaural>
    {
        public static readonly EarBinaural Right;
        public static readonly EarBinaural Left;
        public static readonly EarBinaural Binaural;

        /// <summary>
        /// The tuple list is built after the three values are assigned, so that none of its entries
        /// captures a null.
        /// </summary>
        static EarBinaural()
        {
            Right = new EarBinaural("Right", Properties.Resources.RightEarPhrase);
            Left = new EarBinaural("Left", Properties.Resources.LeftEarPhrase);
            Binaural = new EarBinaural("Binaural", Properties.Resources.BinauralPhrase);

            EarBinauralTuples = new List<Tuple<EarBinaural, string>>
                                 {
                                     new Tuple<EarBinaural, string>(Right, Right.Moniker),
                                     new Tuple<EarBinaural, string>(Left, Left.Moniker),
                                     new Tuple<EarBinaural, string>(Binaural, Binaural.Moniker)
                                 };

            DefaultValue = Right;
        }

        private EarBinaural(string moniker, string linguaFranca) : base(moniker, linguaFranca)
        {
        }

        /// <summary>
        /// Checks Right, Left and Binaural in that order and maps Binaural to Ear.Both.
        /// </summary>
        public Ear ToEar()
        {
            if (Key == Right.Key)
            {
                return Ear.Right;
            }

            if (Key == Left.Key)
            {
                return Ear.Left;
            }

            if (Key == Binaural.Key)
            {
                return Ear.Both;
            }

            // Reached only when Key matches none of the three values, for example on a value whose
            // Key differs from all of them.
            return Ear.Right;
        }

        /// <summary>
        /// Compares the Ear's Key against these values' keys, so an Ear is recognized only when its
        /// Key equals the key of Right, Left or Binaural.
        /// </summary>
        public static EarBinaural ToEarBinaural(Ear ear)
        {
            if (ear.Key == Right.Key)
            {
                return Right;
            }

            if (ear.Key == Left.Key)
            {
                return Left;
            }

            if (ear.Key == Binaural.Key)
            {
                return Binaural;
            }

            // Any unmatched Ear, such as one whose Key differs from all three keys, maps to Right.
            return Right;
        }

        // ReSharper disable once UnusedMember.Global
        public static readonly List<Tuple<EarBinaural, string>> EarBinauralTuples;
    }
}
