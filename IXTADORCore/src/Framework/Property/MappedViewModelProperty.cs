/*
 * Provides a view-model property that stores TValue but can also be read and written as
 * TMappedValue through a mapper. The mapper's keys become the offered choices, and the initial
 * mapped value is translated into the stored starting value. Disposing the property also disposes
 * the mapper.
 */
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework.Property
{
    public class MappedViewModelProperty<TValue, TMappedValue> : ViewModelProperty<TValue>, IMappedViewModelProperty<TValue, TMappedValue>
    {
        private readonly Mapper<TValue, TMappedValue> mapper;

        /// <summary>
        /// The mapper is verified inside the base call because the base constructor runs before
        /// this body; an omitted initialValue is looked up as default(TMappedValue).
        /// </summary>
        public MappedViewModelProperty(string propertyName, string label, string toolTip, Mapper<TValue, TMappedValue> mapper, TMappedValue initialValue = default(TMappedValue))
            :
                base(propertyName, label, toolTip, ArgumentUtil.VerifyMandatoryArgument(mapper, "mapper").Keys, ArgumentUtil.VerifyMandatoryArgument(mapper, "mapper").Lookup(initialValue))
        {
            this.mapper = mapper;
        }

        public TMappedValue MappedValue
        {
            get { return mapper.Lookup(Value); }
            set
            {
                TValue tMappedValue = mapper.Lookup(value);
                Value = tMappedValue;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            mapper.Dispose();
        }
    }

}
