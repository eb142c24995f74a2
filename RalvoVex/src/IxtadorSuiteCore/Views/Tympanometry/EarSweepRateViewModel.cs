/*
 * Holds one ear's tympanometry sweep settings as observable properties for data binding. The
 * constructor registers each backing property with a factory that reports changes through
 * OnPropertyChangedEvent, under names taken from the public getters. UpdateData then copies values
 * from a test, or resets them when there is none. The ear keeps its constructor value.
 */
using System.Windows;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry
{
	using ValbeLia.IxtadorCore.Util;
	using ValbeLia.IxtadorCore.Domain.Model;
	using ValbeLia.IxtadorCore.Framework;
	using ValbeLia.IxtadorCore.Framework.Property;
	using ValbeLia.IxtadorTympanometry.Domain.Model;
	using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

	/// <summary>
	/// EarSweepRateViewModel view model
	/// </summary>
	public class EarSweepRateViewModel : ViewModel
	{
		/// <summary>
		/// The ear is fixed here, and the probe tone starts at Hz226 until UpdateData replaces it.
		/// The other properties get no explicit starting value.
		/// </summary>
		public EarSweepRateViewModel(Ear ear)
		{
			// Every property created through this factory raises its change notification via
			// OnPropertyChangedEvent under the name passed to CreateProperty.
			var propertyFactory = new PropertyFactory<EarSweepRateViewModel>(OnPropertyChangedEvent);
			propertyFactory.CreateProperty(ProbeTonePropertyName, out this.probeToneProperty, ProbeTone.Hz226);
			propertyFactory.CreateProperty(EarPropertyName, out earProperty, ear);
			propertyFactory.CreateProperty(EarCanalVolumePropertyName, out earCanalVolumeProperty);
			propertyFactory.CreateProperty(PressureRatePropertyName, out pressureRateProperty);
			propertyFactory.CreateProperty(SweepDirectionPropertyName, out sweepDirectionProperty);
			propertyFactory.CreateProperty(BaselinePropertyName, out baselinelProperty);
		}

		/// <summary>
		/// Exposed as text rather than as the PressureRate type, converted by ObjectUtil.ToString
		/// on each read.
		/// </summary>
		public string PressureRate
		{
			get { return ObjectUtil.ToString(this.pressureRateProperty.Value); }
		}

		public Ear Ear
		{
			get { return earProperty.Value; }
		}

		public double EarCanalVolumeOrC1
		{
			get { return earCanalVolumeProperty.Value; }
		}

		public SweepDirection SweepDirection
		{
			get { return sweepDirectionProperty.Value; }
		}

		public ProbeTone ProbeTone
		{
			get { return probeToneProperty.Value; }
		}

		public OnOff BaseLineStatus
		{
			get { return baselinelProperty.Value; }
		}

		/// <summary>
		/// A null test clears every shown value except Ear: the others are set to null and the
		/// volume to 0, so the probe tone does not go back to Hz226.
		/// </summary>
		public void UpdateData(IDiagnosticTympanometry<DiagnosticLine> test)
		{
			this.pressureRateProperty.Value = test != null ? test.PressureRate : null;
			this.earCanalVolumeProperty.Value = test != null ? test.EarCanalVolumeOrC1 : 0D;
			this.sweepDirectionProperty.Value = test != null ? test.SweepDirection : null;
			// Probe tone is read through the ITympanometry interface.
			this.probeToneProperty.Value = test != null ? ((ITympanometry)test).ProbeTone : null;
			this.baselinelProperty.Value = test != null ? test.BaselineStatus : null;
		}

		#region private property members & property names

		private readonly Property<ProbeTone> probeToneProperty;
		private readonly Property<PressureRate> pressureRateProperty;
		private readonly Property<Ear> earProperty;
		private readonly Property<double> earCanalVolumeProperty;
		private readonly Property<SweepDirection> sweepDirectionProperty;
		private readonly Property<OnOff> baselinelProperty;

		/// <summary>
		/// These are static fields, so each name is computed once when the type initializes, before
		/// any constructor uses it.
		/// </summary>
		public static readonly string ProbeTonePropertyName = GetPropertyName(x => x.ProbeTone);
		public static readonly string EarPropertyName = GetPropertyName(x => x.Ear);
		public static readonly string EarCanalVolumePropertyName = GetPropertyName(x => x.EarCanalVolumeOrC1);
		public static readonly string SweepDirectionPropertyName = GetPropertyName(x => x.SweepDirection);
		public static readonly string BaselinePropertyName = GetPropertyName(x => x.BaseLineStatus);
		public static readonly string PressureRatePropertyName = GetPropertyName(x => x.PressureRate);

		private static string GetPropertyName(System.Linq.Expressions.Expression<System.Func<EarSweepRateViewModel, object>> propertyExpression)
		{
			return TypeUtil.GetPropertyName(propertyExpression);
		}

		#endregion
	}
}
