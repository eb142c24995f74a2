namespace ValbeLia.ElreBex.Model.Components
{
    /// <summary>
    /// The session comments block stores nothing of its own: its text is the session's general
    /// comments, read when the report is laid out.
    /// </summary>
    public interface ISessionCommentsComponent
    {
    }
}
