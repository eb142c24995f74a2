/*
 * Defines the two template kinds, Locked and UserDefined, as instances of an Enumeration type,
 * with UserDefined set as the default value.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCoreReporting.Domain
{
    public class TemplateType : Enumeration<TemplateType>
    {
        public const string LockedName = "Locked";
        public const string UserDefinedName = "UserDefined";

        public static readonly TemplateType Locked;
        public static readonly TemplateType UserDefined;

        static TemplateType()
        {
            Locked = new TemplateType(LockedName);
            UserDefined = new TemplateType(UserDefinedName);
            DefaultValue = UserDefined;
        }

        /// <summary>
        /// Private, so code outside this class cannot create further instances beyond these two.
        /// </summary>
        private TemplateType(string moniker)
            : base(moniker)
        { }
    }
}
