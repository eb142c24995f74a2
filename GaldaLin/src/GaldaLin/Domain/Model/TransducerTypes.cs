/*
 * Defines the AC, BC and Speakers transducer types with fixed monikers and localized labels, along
 * with a list pairing each type with its label. It also maps each ConductionType to a transducer
 * type. AC is the default.
 */
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public sealed class TransducerTypes : Enumeration<TransducerTypes>
    {
        #region Public Properties

        public static readonly TransducerTypes AC;

        public static readonly TransducerTypes BC;

        public static readonly TransducerTypes Speakers;

        public static readonly List<Tuple<TransducerTypes, string>> TransducerTypeTuples;
        #endregion

        #region Constructors

        static TransducerTypes()
        {
            AC = new TransducerTypes("AC", Resources.ACPhrase);
            BC = new TransducerTypes("BC", Resources.BCPhrase);
            Speakers = new TransducerTypes("Speakers", Resources.SpeakerPhrase);
            // The list is built after the three values are assigned, because it reads their
            // LinguaFranca; entries run in AC, BC, Speakers order.
            TransducerTypeTuples = new List<Tuple<TransducerTypes, string>>
                {
                    new Tuple<TransducerTypes, string>(AC, AC.LinguaFranca),
                    new Tuple<TransducerTypes, string>(BC, BC.LinguaFranca),
                    new Tuple<TransducerTypes, string>(Speakers, Speakers.LinguaFranca)
                };

            DefaultValue = AC;
        }

        private TransducerTypes(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }
        #endregion

        public static TransducerTypes GetTransducerTypeForConductionType(ConductionType ct)
        {
            if (Equals(ct, ConductionType.Air))
            {
                return AC;
            }
            // Bone and Forehead both map to BC.
            if (Equals(ct, ConductionType.Bone) || Equals(ct, ConductionType.Forehead))
            {
                return BC;
            }
            if (Equals(ct, ConductionType.SoundField))
            {
                return Speakers;
            }
            // Any other input, null included, yields null, so callers must handle a missing
            // mapping.
            return null;
        }
    }
}
