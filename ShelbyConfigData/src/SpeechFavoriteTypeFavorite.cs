namespace ShelbyConfigData
{
    /// <summary>
    /// One favourite word list of the speech settings. The Queries hand the list on as a whole and
    /// no caller reads a member of an entry, so none is written.
    /// </summary>
    public class SpeechFavoriteTypeFavorite
    {
    }
}
