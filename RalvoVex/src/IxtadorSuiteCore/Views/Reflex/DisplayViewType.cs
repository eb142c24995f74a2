/*
 * Three view choices: per-ear tympanometry, combined tympanometry, or reflex threshold.
 */
namespace ValbeLia.IxtadorSuiteCore.Views.Reflex
{
    public enum DisplayViewType
    {
        TympanometryEarView,
        TympanometryCombinedView,
        ReflexThreshold
    }

}
