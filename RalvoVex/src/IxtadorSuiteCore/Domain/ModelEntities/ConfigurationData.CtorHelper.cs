using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorSuiteCore.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
	public partial class ConfigurationData
	{
		/// <summary>
		/// Every constructor ends here: the factory first, then one property per member, each
		/// starting from the chooser's value.
		/// </summary>
		private void CtorHelper(IValueChooser<IConfigurationData> initialValueChooser)
		{
			propertyFactory = new SuiteCorePropertyFactory<ConfigurationData>(OnPropertyChangedEvent);

			propertyFactory.CreateProperty(EntityIdPropertyName, out entityIdProperty, initialValueChooser.Choose(x => x.EntityId));
			propertyFactory.CreateProperty(NamePropertyName, out nameProperty, initialValueChooser.Choose(x => x.Name));
			propertyFactory.CreateProperty(RtfTextPropertyName, out rtfTextProperty, initialValueChooser.Choose(x => x.RtfText));
		}
	}
}
