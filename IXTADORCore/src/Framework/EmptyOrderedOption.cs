/*
 * Gives OrderedOption a distinct type that adds no state or behaviour; every constructor forwards
 * its arguments unchanged to the matching OrderedOption constructor.
 */
using ValbeLia.IxtadorCore.Util;


namespace ValbeLia.IxtadorCore.Framework
{
	public class EmptyOrderedOption : OrderedOption
	{
		public EmptyOrderedOption()
		{}

		public EmptyOrderedOption(IOrderedOption other) : base(other)
		{
		}

		public EmptyOrderedOption(string name) : base(true, name, 0)
		{}

		public EmptyOrderedOption(bool isSelected, string name, int position) : base(isSelected, name, position)
		{}

		public EmptyOrderedOption(IObjectSource objectSource) : base(objectSource)
		{}
	}

}
