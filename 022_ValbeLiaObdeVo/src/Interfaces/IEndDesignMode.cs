namespace ValbeLia.ObdeVo.Interfaces
{
    /// <summary>
    /// Called to leave design mode.
    /// </summary>
    public interface IEndDesignMode
    {
        void EndDesignMode();
    }
}
