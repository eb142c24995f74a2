/*
 * Defines the three ear choices as enumeration instances with Left as default, exposes ready-made
 * tuple lists for choosing an ear, and maps ears to and from EarSide.
 */
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Framework;
using EvnoVik;
using Resources = ValbeLia.IxtadorCore.Properties.Resources;

namespace ValbeLia.IxtadorCore.Domain.Model
{
    public sealed class Ear : Enumeration<Ear>
    {
        public static readonly Ear Both = new Ear("Both", Resources.Both);
        public static readonly Ear Left = new Ear("Left", Resources.Left);
        public static readonly Ear Right = new Ear("Right", Resources.Right);

        public static List<System.Tuple<Ear, string>> EarTuples = new List<System.Tuple<Ear, string>>
        {
            new System.Tuple<Ear, string>(Right, Right.Moniker),
            new System.Tuple<Ear, string>(Left, Left.Moniker)
        };

        /// <summary>
        /// A separate copy of EarTuples; the static constructor appends Both to this copy only, so
        /// EarTuples stays Right, Left while AllEarTuples becomes Right, Left, Both. The same holds
        /// for AllEarTuppleList against EarTupleList.
        /// </summary>
        public static List<System.Tuple<Ear, string>> AllEarTuples = EarTuples.ToList();

        public static List<System.Tuple<string, Ear>> EarTupleList = new List<System.Tuple<string, Ear>>
        {
            new System.Tuple<string, Ear>(Right.LinguaFranca, Right),
            new System.Tuple<string, Ear>(Left.LinguaFranca, Left)
        };

        public static List<System.Tuple<string, Ear>> AllEarTuppleList = EarTupleList.ToList();

        private Ear(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }

        /// <summary>
        /// Right and Both get their own initials and every other ear falls through to LeftInitial;
        /// ear must not be null, since Equals is called on it.
        /// </summary>
        public static string GetInitial(Ear ear)
        {
            if (ear.Equals(Right))
            {
                return Resources.RightInitial;
            }
            return ear.Equals(Both)
                       ? Resources.BothInitial
                       : Resources.LeftInitial;
        }

        static Ear()
        {
            DefaultValue = Left;

            AllEarTuples.Add(new System.Tuple<Ear, string>(Both, Both.Moniker));
            AllEarTuppleList.Add(new System.Tuple<string, Ear>(Both.LinguaFranca, Both));
        }
    }

    public static class EarExtensions
    {
        /// <summary>
        /// Both, and also a null ear through the static Equals, map to EarSide.Unknown.
        /// </summary>
        public static EarSide ToShelbyEarSide(this Ear ear)
        {
            var retValue = EarSide.Unknown;
            if (Equals(ear, Ear.Right))
            {
                retValue = EarSide.Right;
            }
            else if (Equals(ear, Ear.Left))
            {
                retValue = EarSide.Left;
            }

            return retValue;
        }

        /// <summary>
        /// Any side other than Right or Left maps to Both, so Both turns into EarSide.Unknown and
        /// then back into Both.
        /// </summary>
        public static Ear FromShelbyEarSide(this EarSide earSide)
        {
            var retValue = Ear.Both;
            if (earSide == EarSide.Right)
            {
                retValue = Ear.Right;
            }
            else if (earSide == EarSide.Left)
            {
                retValue = Ear.Left;
            }

            return retValue;
        }
    }
}
