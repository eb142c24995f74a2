/*
 * Empty placeholder configuration type, with only a parameterless constructor and no settings.
 */
namespace ValbeLia.ElreBex.Model.Configuration
{
    public class LogoConfiguration
    {

        #region  -  Methods  -------------------------------------------------------------------

        public LogoConfiguration()
        {
        }

        #endregion

    }
}
