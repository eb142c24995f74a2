namespace ValbeLia.IxtadorOAEScreener.Model
{
	/// <summary>
	/// Handles the end of a request.
	/// </summary>
	public delegate void RequestEndedEventHandler(object sender, RequestEndedEventArgs args);
}
