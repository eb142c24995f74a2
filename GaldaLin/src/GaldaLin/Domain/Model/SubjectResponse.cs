/*
 * Defines the two subject response states, Released and Pressed, with fixed monikers and localized
 * labels.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.GaldaLin.Properties;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public sealed class SubjectResponse : Enumeration<SubjectResponse>
    {
        #region Public Properties

        public static readonly SubjectResponse Released;

        public static readonly SubjectResponse Pressed;

        #endregion

        #region Constructors

        static SubjectResponse()
        {
            Released = new SubjectResponse("Released", Resources.Released);
            Pressed = new SubjectResponse("Pressed", Resources.Pressed);

            // Released is the default, so a response reads as not pressed unless set otherwise.
            DefaultValue = Released;
        }

        private SubjectResponse(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }

        #endregion
    }
}
