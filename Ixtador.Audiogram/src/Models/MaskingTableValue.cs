using System.ComponentModel;
using EvnoVik;

namespace Ixtador.Audiogram.Models
{
    /// <summary>
    /// One column of the masking table: a frequency and the masking levels of its air and bone
    /// conduction points, with the ear that was masked.
    /// </summary>
    public class MaskingTableValue : INotifyPropertyChanged
    {
        private int? acMaskingLevel;
        private int? bcMaskingLevel;
        private EarSide acEarSide;
        private EarSide bcEarSide;

        public MaskingTableValue(double logicalFrequency, double displayFrequency, int? acMaskingLevel, int? bcMaskingLevel)
        {
            LogicalFrequency = logicalFrequency;
            DisplayFrequency = displayFrequency;
            this.acMaskingLevel = acMaskingLevel;
            this.bcMaskingLevel = bcMaskingLevel;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The frequency of the points shown in this column.
        /// </summary>
        public double LogicalFrequency { get; }

        /// <summary>
        /// Where the column stands on the chart's frequency axis; it differs from the logical
        /// frequency on the full-frequency chart.
        /// </summary>
        public double DisplayFrequency { get; }

        public int? AcMaskingLevel
        {
            get => acMaskingLevel;
            set => SetProperty(ref acMaskingLevel, value, nameof(AcMaskingLevel));
        }

        public int? BcMaskingLevel
        {
            get => bcMaskingLevel;
            set => SetProperty(ref bcMaskingLevel, value, nameof(BcMaskingLevel));
        }

        public EarSide AcEarSide
        {
            get => acEarSide;
            set => SetProperty(ref acEarSide, value, nameof(AcEarSide));
        }

        public EarSide BcEarSide
        {
            get => bcEarSide;
            set => SetProperty(ref bcEarSide, value, nameof(BcEarSide));
        }

        private void SetProperty<T>(ref T field, T value, string propertyName)
        {
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
