/*
 * Defines four fixed gender values, each pairing a moniker with a display phrase from the resource
 * file.
 */
using ValbeLia.IxtadorCore.Framework;
using Resources = ValbeLia.IxtadorCore.Properties.Resources;

namespace ValbeLia.IxtadorCore.Domain.Model
{
    public sealed class Gender : Enumeration<Gender>
    {
        public static readonly Gender Male = new Gender("Male", Resources.MalePhrase);
        public static readonly Gender Female = new Gender("Female", Resources.FemalePhrase);
        public static readonly Gender Unknown = new Gender("Unknown", Resources.UnknownPhrase);
        public static readonly Gender Unspecified = new Gender("Unspecified", Resources.UnspecifiedPhrase);

        static Gender()
        {
            // Male is the default, even though Unknown and Unspecified also exist.
            DefaultValue = Male;
        }

        /// <summary>
        /// Private, so Male, Female, Unknown and Unspecified are the only Gender instances that can
        /// exist.
        /// </summary>
        private Gender(string moniker, string linguaFranca) : base(moniker, linguaFranca)
        {
        }
    }
}
