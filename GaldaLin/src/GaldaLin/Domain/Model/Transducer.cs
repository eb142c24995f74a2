/*
 * Defines four transducer kinds, Bone, Speaker, Phone and Insert, with fixed monikers and
 * localized labels. Phone, the third declared, is the default. Transducer.Bone is a separate value
 * from ConductionType.Bone, even though both use the moniker Bone.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.GaldaLin.Properties;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public class Transducer : Enumeration<Transducer>
    {
        #region Public Properties

        public static readonly Transducer Bone;

        public static readonly Transducer Speaker;

        public static readonly Transducer Phone;

        public static readonly Transducer Insert;

        #endregion

        #region Constructors

        static Transducer()
        {
            Bone = new Transducer("Bone", Resources.Bone);
            Speaker = new Transducer("Speaker", Resources.Speaker);
            Phone = new Transducer("Phone", Resources.Phone);
            Insert = new Transducer("Insert", Resources.Insert);

            DefaultValue = Phone;
        }

        private Transducer(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }
        #endregion
    }
}
