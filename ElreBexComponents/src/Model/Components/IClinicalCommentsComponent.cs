namespace ValbeLia.ElreBex.Model.Components
{
    /// <summary>
    /// The clinical comments block stores nothing of its own: its text is the session's clinical
    /// comments, read when the report is laid out.
    /// </summary>
    public interface IClinicalCommentsComponent
    {
    }
}
