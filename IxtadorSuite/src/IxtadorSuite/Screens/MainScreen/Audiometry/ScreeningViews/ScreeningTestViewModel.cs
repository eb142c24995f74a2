/*
 * Exposes the screening level and pass criterion of the audiometry classification that matches the
 * main office's selected test. As in the classification view model beside it, changes to the
 * session's tests, to the session holder and to the selected test all lead to UpdateData.
 * UpdateData reads the classification's screening and writes the two integer properties. Dispose
 * releases the subscriptions according to who owns the session holder.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.ScreeningViews
{
   #region Usings

   using System;
   using System.ComponentModel;
   using System.Linq.Expressions;
   using ValbeLia.GaldaLin.Domain.ModelEntities;
   using ValbeLia.IxtadorCore.Domain.Model;
   using ValbeLia.IxtadorCore.Framework;
   using ValbeLia.IxtadorCore.Framework.Property;
   using ValbeLia.IxtadorCore.Util;
   using IxtadorSuite.Domain.ModelEntities;
   using Session = ValbeLia.IxtadorCore.Domain.ModelEntities.Session;

   #endregion

   public class ScreeningTestViewModel : ViewModel
   {
      #region Properties

      /// <summary>
      /// The name comes from ScreeningIntensity, the property backed by screeningLevelProperty, so
      /// the event name and the field use different words for the same value.
      /// </summary>
      public static string ScreeningLevelPropertyName = (GetPropertyName(x => x.ScreeningIntensity));

      public static string PassCriterionPropertyName = (GetPropertyName(x => x.PassCriterion));

      private readonly Property<int> screeningLevelProperty;
      private readonly Property<int> passCriterionProperty;

      private readonly IMainOffice mainOffice;
      private readonly IDataProvider dataProvider;
      /// <summary>
      /// The data provider's shared holder, or a private one around the provider's Session when the
      /// provider has none; which one it is decides what Dispose does with it.
      /// </summary>
      private readonly PrincipalHolder<IxtadorCore.Domain.ModelEntities.Session> sessionHolder;

      private readonly PropertyFactory<ScreeningTestViewModel> propertyFactory;

      #endregion

      #region Constructors

      public ScreeningTestViewModel(IDataProvider dataProvider, IMainOffice mainOffice)
      {
         this.mainOffice = mainOffice = ArgumentUtil.VerifyMandatoryArgument(mainOffice, "mainOffice");
         this.dataProvider = dataProvider = ArgumentUtil.VerifyMandatoryArgument(dataProvider, "dataProvider");

         sessionHolder = dataProvider.SessionHolder ?? new PrincipalHolder<IxtadorCore.Domain.ModelEntities.Session>(dataProvider.Session);
         sessionHolder.Add(x => x.Tests, OnSessionTestsChangedEvent);
         sessionHolder.PropertyChanged += OnSessionHolderChanged;

         // Created before the UpdateData call at the end of the constructor, which writes both
         // properties.
         propertyFactory = new PropertyFactory<ScreeningTestViewModel>(OnPropertyChangedEvent);
         propertyFactory.CreateProperty(ScreeningLevelPropertyName, out screeningLevelProperty);
         propertyFactory.CreateProperty(PassCriterionPropertyName, out passCriterionProperty);

         mainOffice.PropertyChanged += OnMainOfficePropertyChanged;

         UpdateData();
      }

      #endregion

      #region Public Properties

      public int ScreeningIntensity => (screeningLevelProperty.Value);

      public int PassCriterion => (passCriterionProperty.Value);

      #endregion

      #region Methods

      private static string GetPropertyName(Expression<Func<ScreeningTestViewModel, object>> propertyExpression)
      {
         return TypeUtil.GetPropertyName(propertyExpression);
      }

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
      /// Unlike the classification view model, nothing is looked up without a selected test: the
      /// search always goes by the selected test's EntityId, so with no selection the method
      /// returns and both values stay as they were.
      /// </summary>
      private void UpdateData()
      {
         if (sessionHolder == null || sessionHolder.Principal == null || mainOffice.CurrentSelectedTest == null)
         {
            return;
         }

         Session session = sessionHolder.Principal;

         AudiometryClassification audiometryClassification = session.FindTest<AudiometryClassification>(
                                                                                                         x => x.EntityId
                                                                                                              ==
                                                                                                              mainOffice.CurrentSelectedTest
                                                                                                                        .EntityId);

         // A selected test of another kind keeps the previous level and criterion; a classification
         // without a screening shows 0 and 0, as a view model built for its session does.
         if (audiometryClassification?.AmtasScreening == null)
         {
            if (audiometryClassification != null)
            {
               screeningLevelProperty.Value = 0;
               passCriterionProperty.Value = 0;
            }

            return;
         }

         var amtasScreening = audiometryClassification.AmtasScreening;
         // For example, a screening with level 40 and criterion 2 makes ScreeningIntensity 40 and
         // PassCriterion 2.
         screeningLevelProperty.Value = amtasScreening.ScreeningLevel;
         passCriterionProperty.Value = amtasScreening.PassCriterion;
      }

      /// <summary>
      /// Unsubscribes before releasing the holder; a holder shared through the data provider only
      /// loses this instance's Tests handler, since the provider still holds it, while a holder
      /// created here is disposed.
      /// </summary>
      public override void Dispose()
      {
         base.Dispose();

         propertyFactory.Dispose();
         sessionHolder.PropertyChanged -= OnSessionHolderChanged;
         mainOffice.PropertyChanged -= OnMainOfficePropertyChanged;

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
