/*
 * Loads the otoscopy image for one ear and image type from the current session and exposes it as a
 * byte array for binding. The ear comes from the configuration's Layout and the image type from
 * its ImageType. The image is read once in the constructor and again whenever a property of the
 * configuration changes, through the holder's PrincipalsPropertiesChanged event. Dispose unhooks
 * that handler and releases the holder and the property factory.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Media;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Views.Otoscopy
{
	public class VideoOtoscopyViewModel :
		NotifyPropertyChanged,
		IDisposable
	{
		private readonly IDataProvider dataProvider;
		private readonly string ByteArrayPropertyName;
		private readonly PropertyFactory<VideoOtoscopyViewModel>
			propertyFactory;
		private readonly PrincipalHolder<OtoscopyGraphConfiguration> configurationHolder;

		#region Data properties

		private Property<byte[]> byteArrayProperty;

		#endregion


		public VideoOtoscopyViewModel(OtoscopyGraphConfiguration configuration, IDataProvider dataProvider)
			: base()
		{
			// The name is computed per instance and must be set before CreateProperty registers
			// ByteArray under it.
			ByteArrayPropertyName = GetPropertyName(p => p.ByteArray);
			this.dataProvider = dataProvider;
			this.configurationHolder = new PrincipalHolder<OtoscopyGraphConfiguration>(configuration);
			configurationHolder.PrincipalsPropertiesChanged += OnPrincipalsPropertiesChanged;
			this.propertyFactory = new PropertyFactory<VideoOtoscopyViewModel>(
				OnPropertyChangedEvent);
			this.propertyFactory.CreateProperty(ByteArrayPropertyName, out byteArrayProperty);
			// Initial load; if the session has no matching test or image, ByteArray stays at its
			// default.
			UpdateData(dataProvider.Session);
		}

		/// <summary>
		/// Brush
		/// </summary>
		public Brush EarBrush { get; set; }

		#region Bound properties

		public byte[] ByteArray
		{
			get { return byteArrayProperty.Value; }
			set { byteArrayProperty.Value = value; }
		}

		#endregion

		private static string GetPropertyName(Expression<Func<VideoOtoscopyViewModel, object>> propertyExpression)
		{
			return TypeUtil.GetPropertyName(propertyExpression);
		}

		private void UpdateData(Session session)
		{
			var otoscopyTest = FindOtoscopyTest(session);
			if (otoscopyTest == null)
			{
				return;
			}
			OtoscopyDetail otoscopyDetail = null;
			var otoscopyTestDetails = otoscopyTest.OtoscopyDetails?.ToList();
			// When there are no details, or none of them match, ByteArray keeps whatever image it
			// held before; it is not cleared.
			if (otoscopyTestDetails?.Count() > 0)
			{
				foreach (OtoscopyDetail td in otoscopyTestDetails)
				{
					// The first detail whose ImageType and Ear both match the configuration is
					// used, and any later matches are ignored.
					if (Equals(td.ImageType, this.configurationHolder.Principal.ImageType) &&
						Equals(td.Ear, this.configurationHolder.Principal.Layout))
					{
						otoscopyDetail = td;
						break;
					}
				}
				if (string.IsNullOrEmpty(otoscopyDetail?.Image))
				{
					return;
				}
				// The image is stored as Base64 text, and Convert.FromBase64String throws
				// FormatException if the text is not valid Base64.
				ByteArray = Convert.FromBase64String(otoscopyDetail.Image);
			}

		}

		private ValbeLia.IxtadorOtoscopy.Domain.ModelEntities.Otoscopy FindOtoscopyTest(Session session)
		{
			// Picks the otoscopy test whose Ear equals the configured Layout, using the session's
			// FindTest predicate.
			return session.FindTest<ValbeLia.IxtadorOtoscopy.Domain.ModelEntities.Otoscopy>(t => Equals(t.Ear, configurationHolder.Principal.Layout));
		}

		#region configurationHolder.PrincipalsPropertiesChanged

		// Method is called if configurationHolder.Principal 's property changes!!!
		public void OnPrincipalsPropertiesChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			UpdateData(dataProvider.Session);
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			// Unwire events to avoid errors due to GC timing.
			this.configurationHolder.PrincipalsPropertiesChanged -= OnPrincipalsPropertiesChanged;
			this.configurationHolder?.Dispose();
			this.propertyFactory?.Dispose();
		}

		#endregion
	}
}
