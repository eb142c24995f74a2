namespace ValbeLia.IxtadorOAEScreener.Model
{
	/// <summary>
	/// Handles a request for user confirmation.
	/// </summary>
	public delegate void UserConfirmationRequestEventHandler(object sender, UserConfirmationRequestEventArgs args);
}
