using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
	public partial class PredefinedComment
	{
		/// <summary>
		/// Every constructor ends here: the factory first, then one property per member, each
		/// starting from the chooser's value.
		/// </summary>
		private void CtorHelper(IValueChooser<Model.IPredefinedComment> initialValueChooser)
		{
			propertyFactory = new SuiteCorePropertyFactory<PredefinedComment>(OnPropertyChangedEvent);

			propertyFactory.CreateProperty(EntityIdPropertyName, out entityIdProperty, initialValueChooser.Choose(x => x.EntityId));
			propertyFactory.CreateProperty(NamePropertyName, out nameProperty, initialValueChooser.Choose(x => x.Name));
			propertyFactory.CreateProperty(RtfTextPropertyName, out rtfTextProperty, initialValueChooser.Choose(x => x.RtfText));
			propertyFactory.CreateProperty(PredefinedCommentTypePropertyName, out predefinedCommentTypeProperty, initialValueChooser.Choose(x => x.CommentType));
		}
	}
}
