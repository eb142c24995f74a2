/*
 * Shows the per-ear screening results and the predicted accuracy of one audiometry classification
 * from the current session. The constructor hooks three change sources: the session's Tests, the
 * session holder itself and the main office's selected-test property. Each of them leads to
 * UpdateData, which finds the classification, splits its screening results by ear through
 * FindAmclassTableViewData and writes the bindable properties. Dispose removes the subscriptions
 * and, depending on who owns the session holder, either keeps it or disposes it.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.ScreeningViews
{
   #region Usings

   using System;
   using System.Collections.Generic;
   using System.ComponentModel;
   using System.Linq;
   using System.Linq.Expressions;
   using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
   using ValbeLia.GaldaLin.Domain.ModelEntities;
   using ValbeLia.IxtadorCore.Domain.Model;
   using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;
   using ValbeLia.IxtadorCore.Domain.ModelEntities;
   using ValbeLia.IxtadorCore.Framework;
   using ValbeLia.IxtadorCore.Framework.Property;
   using ValbeLia.IxtadorCore.Util;
   using IxtadorSuite.Domain.ModelEntities;
   using Session = ValbeLia.IxtadorCore.Domain.ModelEntities.Session;

   #endregion

   public class ScreeningAudiometryClassificationViewModel : ViewModel
   {
      #region Properties

      /// <summary>
      /// Produced from the property selectors, these strings register the backing properties with
      /// the factory and name them in the PropertyChanged events raised for them.
      /// </summary>
      public static string LeftClassificationPropertyName = (GetPropertyName(x => x.LeftClassification));

      public static string RightClassificationPropertyName = (GetPropertyName(x => x.RightClassification));

      public static string PredictedAccuracyPropertyName = (GetPropertyName(x => x.PredictedAccuracy));

      public static string PredictedAccuracyStringPropertyName = (GetPropertyName(x => x.PredictedAccuracyString));

      private readonly Property<ScreeningAudiometryClassificationData> leftClassificationProperty;
      private readonly Property<ScreeningAudiometryClassificationData> rightClassificationProperty;
      private readonly Property<PredictedAccuracy> predictedAccuracyProperty;

      private readonly Property<string> predictedAccuracyStringProperty;

      private readonly IMainOffice mainOffice;
      private readonly IDataProvider dataProvider;
      /// <summary>
      /// Either the data provider's shared holder or, when the provider has none, a private holder
      /// wrapped around the provider's Session; Dispose compares it with dataProvider.SessionHolder
      /// to tell the two cases apart.
      /// </summary>
      private readonly PrincipalHolder<IxtadorCore.Domain.ModelEntities.Session> sessionHolder;

      private readonly PropertyFactory<ScreeningAudiometryClassificationViewModel> propertyFactory;

      #endregion

      #region Constructors

      public ScreeningAudiometryClassificationViewModel(IDataProvider dataProvider, IMainOffice mainOffice)
      {
         this.mainOffice = mainOffice = ArgumentUtil.VerifyMandatoryArgument(mainOffice, "mainOffice");
         this.dataProvider = dataProvider = ArgumentUtil.VerifyMandatoryArgument(dataProvider, "dataProvider");

         sessionHolder = dataProvider.SessionHolder ?? new PrincipalHolder<IxtadorCore.Domain.ModelEntities.Session>(dataProvider.Session);
         sessionHolder.Add(x => x.Tests, OnSessionTestsChangedEvent);
         sessionHolder.PropertyChanged += OnSessionHolderChanged;

         // The properties must exist before UpdateData runs at the end of the constructor, because
         // it writes to them; the factory reports their changes through OnPropertyChangedEvent.
         propertyFactory = new PropertyFactory<ScreeningAudiometryClassificationViewModel>(OnPropertyChangedEvent);
         propertyFactory.CreateProperty(LeftClassificationPropertyName, out leftClassificationProperty);
         propertyFactory.CreateProperty(RightClassificationPropertyName, out rightClassificationProperty);
         propertyFactory.CreateProperty(PredictedAccuracyPropertyName, out predictedAccuracyProperty);
         propertyFactory.CreateProperty(PredictedAccuracyStringPropertyName, out predictedAccuracyStringProperty);

         mainOffice.PropertyChanged += OnMainOfficePropertyChanged;

         // Fills the properties from the current state, so a freshly built view model shows data
         // without waiting for an event.
         UpdateData();
      }

      #endregion

      #region Public Methods and Operators

      public ScreeningAudiometryClassificationData LeftClassification => (leftClassificationProperty.Value);

      public ScreeningAudiometryClassificationData RightClassification => (rightClassificationProperty.Value);

      public PredictedAccuracy PredictedAccuracy => (predictedAccuracyProperty.Value);

      public string PredictedAccuracyString => (predictedAccuracyStringProperty.Value);

      #endregion

      #region Methods

      /// <summary>
      /// Passes the selector to TypeUtil.GetPropertyName; used only by the static name fields.
      /// </summary>
      private static string GetPropertyName(Expression<Func<ScreeningAudiometryClassificationViewModel, object>> propertyExpression)
      {
         return TypeUtil.GetPropertyName(propertyExpression);
      }

      /// <summary>
      /// Only a change of the selected test matters here; other main office properties are ignored.
      /// </summary>
      private void OnMainOfficePropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (Equals(MainOffice.CurrentSelectedTestPropertyName, e.PropertyName))
         {
            UpdateData();
         }
      }

      private void OnSessionTestsChangedEvent(object sender, PropertyChangedEventArgs e)
      {
         UpdateData();
      }

      private void OnSessionHolderChanged(object sender, PropertyChangedEventArgs e)
      {
         UpdateData();
      }

      /// <summary>
      /// Leaves every property untouched when there is no session, no classification or no
      /// screening results. An empty result list also leaves both ears as they were, while a
      /// non-empty list rewrites both, so an ear missing from it becomes null. The accuracy and its
      /// upper-cased text are written last and only when present, so a missing accuracy keeps the
      /// previous values even after the ears have changed.
      /// </summary>
      private void UpdateData()
      {
         if (sessionHolder?.Principal == null)
         {
            return;
         }

         AudiometryClassification volatileClassification = FindAudiometryClassification();

         if (volatileClassification?.AmtasScreening?.ScreeningResults == null)
         {
            return;
         }

         List<AmtasScreeningResult> results = volatileClassification.AmtasScreening.ScreeningResults?.ToList();

         if (results.Any())
         {
            // For example, results holding only a Left entry give a LeftClassification built from
            // that entry and a null RightClassification.
            leftClassificationProperty.Value = FindAmclassTableViewData(results, Ear.Left);
            OnPropertyChangedEvent(this, new PropertyChangedEventArgs(LeftClassificationPropertyName));

            rightClassificationProperty.Value = FindAmclassTableViewData(results, Ear.Right);
            OnPropertyChangedEvent(this, new PropertyChangedEventArgs(RightClassificationPropertyName));
         }

         if (volatileClassification.AmtasScreening.PredictedAccuracy == null)
         {
            return;
         }

         predictedAccuracyProperty.Value = volatileClassification.AmtasScreening.PredictedAccuracy;
         predictedAccuracyStringProperty.Value = volatileClassification.AmtasScreening.PredictedAccuracy.ToString()
                                                                        .ToUpper();
      }


      /// <summary>
      /// With no test selected it asks the session for a classification without any filter;
      /// otherwise only the classification whose EntityId matches the selected test qualifies.
      /// </summary>
      private AudiometryClassification FindAudiometryClassification()
      {
         Session session = sessionHolder.Principal;

         return mainOffice.CurrentSelectedTest == null
                   ? session.FindTest<AudiometryClassification>()
                   : session.FindTest<AudiometryClassification>(
                                                                x => x.EntityId
                                                                     == mainOffice.CurrentSelectedTest.EntityId);
      }


      /// <summary>
      /// Takes the first result whose EarSide equals the requested ear and wraps it for display,
      /// returning null when no result is for that ear; a null list is rejected with
      /// ArgumentNullException.
      /// </summary>
      private static ScreeningAudiometryClassificationData FindAmclassTableViewData(
         List<AmtasScreeningResult> amtasScreeningResults, Ear ear)
      {
         if (amtasScreeningResults == null)
         {
            throw new ArgumentNullException("amtasScreeningResults");
         }

         AmtasScreeningResult result = amtasScreeningResults.FirstOrDefault(x => x.EarSide.Equals(ear));

         return result == null ? null : new ScreeningAudiometryClassificationData(result);
      }


      /// <summary>
      /// A shared holder stays alive for the other users of the same provider, so only this
      /// instance's Tests handler is removed; a holder made in the constructor belongs to this
      /// instance and is disposed.
      /// </summary>
      public override void Dispose()
      {
         base.Dispose();

         propertyFactory.Dispose();
         mainOffice.PropertyChanged -= OnMainOfficePropertyChanged;
         sessionHolder.PropertyChanged -= OnSessionHolderChanged;

         if (sessionHolder == dataProvider.SessionHolder)
         {
            sessionHolder.Remove(x => x.Tests, OnSessionTestsChangedEvent);
         }
         else
         {
            sessionHolder.Dispose();
         }
      }

      #endregion
   }
}
