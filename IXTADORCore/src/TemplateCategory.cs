using ValbeLia.IxtadorCore.Framework;
using Resources = ValbeLia.IxtadorCore.Properties.Resources;

namespace ValbeLia.IxtadorCore
{
    /// <summary>
    /// The groups the template browser shows report templates in.
    /// </summary>
    public class TemplateCategory : Enumeration<TemplateCategory>
    {
        public static readonly TemplateCategory Favorite = new TemplateCategory("Favorite", Resources.FavoritePhrase);
        public static readonly TemplateCategory Locked = new TemplateCategory("Locked", Resources.LockedPhrase);
        public static readonly TemplateCategory UserDefined = new TemplateCategory("UserDefined", Resources.UserDefinedPhrase);

        private TemplateCategory(string moniker, string phrase)
            : base(moniker, phrase)
        {
        }

        static TemplateCategory()
        {
            DefaultValue = Favorite;
        }
    }
}
