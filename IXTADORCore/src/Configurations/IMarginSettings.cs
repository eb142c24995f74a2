/*
 * Declares settable left, top, right and bottom margins as doubles, with no range enforced here.
 */
namespace ValbeLia.IxtadorCore.Configurations
{
    public interface IMarginSettings
    {
        double LeftMargin { get; set; }
        double TopMargin { get; set; }
        double RightMargin { get; set; }
        double BottomMargin { get; set; }
    }
}
