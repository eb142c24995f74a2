/*
 * Observable contract exposing the current IOAEScreener as a read-only property.
 */
using System.ComponentModel;
using ValbeLia.IxtadorOAEScreener.Model;

namespace ValbeLia.IxtadorSuite.Domain.ModelEntities
{
	public interface IOAEScreenerWatcher : INotifyPropertyChanged
	{
		IOAEScreener CurrentOaeScreener { get; }
	}
}
