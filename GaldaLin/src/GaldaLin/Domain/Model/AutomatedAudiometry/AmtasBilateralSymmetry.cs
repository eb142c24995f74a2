/*
 * Defines a closed set of three bilateral-symmetry values, symmetric, asymmetric and unknown,
 * built once in the static constructor on the shared Enumeration base, with Symmetric as the
 * default.
 */
using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    public sealed class AmtasBilateralSymmetry : Enumeration<AmtasBilateralSymmetry>
    {
        static AmtasBilateralSymmetry()
        {
            Symmetric = new AmtasBilateralSymmetry("BilaterallySymmetric", Resources.SymmetricPhrase);
            Asymmetric = new AmtasBilateralSymmetry("BilaterallyAsymmetric", Resources.AsymmetricPhrase);
            Unknown = new AmtasBilateralSymmetry("Unknown", Resources.UnknownPhrase);

            DefaultValue = Symmetric;
        }

        /// <summary>
        /// The constructor is private, so the three static fields are the only instances; each
        /// pairs a stored moniker with a phrase read from Resources.
        /// </summary>
        private AmtasBilateralSymmetry(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        { }

        public static readonly AmtasBilateralSymmetry Symmetric;
        public static readonly AmtasBilateralSymmetry Asymmetric;
        public static readonly AmtasBilateralSymmetry Unknown;
    }
}
