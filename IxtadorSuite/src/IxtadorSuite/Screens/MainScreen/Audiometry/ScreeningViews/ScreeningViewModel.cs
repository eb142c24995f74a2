/*
 * Builds and holds the three child view models of the screening views, all fed from the main
 * office singleton and one shared data provider. The constructor creates the bindable properties,
 * wraps the singleton and its session in holders, puts that session into the provider's own
 * session holder and hands the provider and main office to each child. When the main office
 * reports a new session, the session is pushed into both holders and only the classification child
 * is replaced; the other two keep running on the provider.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry.ScreeningViews
{
   #region Usings

   using System;
   using System.ComponentModel;
   using System.Linq.Expressions;
   using ValbeLia.IxtadorCore.Domain.Model;
   using ValbeLia.IxtadorCore.Framework;
   using ValbeLia.IxtadorCore.Framework.Property;
   using ValbeLia.IxtadorCore.Util;
   using IxtadorSuite.Domain.ModelEntities;
   using IxtadorSuite.Source.Screens.MainScreen.Audiometry.ScreeningViews;
   using IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;

   #endregion

   public class ScreeningViewModel : ViewModel
   {
      #region Static Fields

      /// <summary>
      /// Used both to create the backing properties and in the PropertyChanged events for the child
      /// view models.
      /// </summary>
      public static readonly string ScreeningAudiometryClassificationViewModelPropertyName = GetPropertyName(
                                                                                                              x =>
                                                                                                              x
                                                                                                                 .ScreeningAudiometryClassificationViewModel);

      public static readonly string ScreeningTestViewModelPropertyName = GetPropertyName(
                                                                                     x
                                                                                        => x.ScreeningTestViewModel);

      public static readonly string ScreeningDataViewModelPropertyName = GetPropertyName(x => x.ScreeningDataViewModel);

      #endregion

      #region Fields

      private readonly Property<ScreeningAudiometryClassificationViewModel>
         screeningAudiometryClassificationViewModelProperty;

      private readonly Property<ScreeningTestViewModel> screeningTestViewModelProperty;
      private readonly Property<ScreeningDataViewModel> screeningDataViewModelProperty;

      /// <summary>
      /// Holds MainOffice.Instance; Dispose detaches the session-change handler through it before
      /// disposing it.
      /// </summary>
      private readonly PrincipalHolder<IMainOffice> mainOfficeHolder;
      private readonly PrincipalHolder<IxtadorCore.Domain.ModelEntities.Session> sessionHolder;
      /// <summary>
      /// Created here and passed to every child; its SessionHolder carries the current session to
      /// them.
      /// </summary>
      private readonly DataProvider dataProvider;

      private readonly PropertyFactory<ScreeningViewModel> propertyFactory;

      #endregion

      #region Constructors

      public ScreeningViewModel()
      {
         // The properties come first because the rest of the constructor assigns the child view
         // models to them.
         propertyFactory = new PropertyFactory<ScreeningViewModel>(OnPropertyChangedEvent);
         propertyFactory.CreateProperty(
                                        ScreeningAudiometryClassificationViewModelPropertyName,
                                        out screeningAudiometryClassificationViewModelProperty);
         propertyFactory.CreateProperty(
                                        ScreeningTestViewModelPropertyName,
                                        out
                                           screeningTestViewModelProperty);
         propertyFactory.CreateProperty(
                                        ScreeningDataViewModelPropertyName,
                                        out
                                           screeningDataViewModelProperty);

         mainOfficeHolder = new PrincipalHolder<IMainOffice>
         {
            Principal = (MainOffice.Instance)
         };

         sessionHolder = new PrincipalHolder<IxtadorCore.Domain.ModelEntities.Session>
         {
            Principal =
               (IxtadorCore.Domain.ModelEntities.Session
                                              )MainOffice.Instance.Session
         };

         dataProvider = new DataProvider();
         // Must come before the children are built: they read the provider's holder in their
         // constructors and show data at once only if it already holds a session.
         dataProvider.SessionHolder.Principal = sessionHolder.Principal;

         screeningAudiometryClassificationViewModelProperty.Value = new ScreeningAudiometryClassificationViewModel(
                                                                                                                    dataProvider,
                                                                                                                    mainOfficeHolder
                                                                                                                      .Principal);

         screeningTestViewModelProperty.Value = new ScreeningTestViewModel(
                                                                            dataProvider,
                                                                            mainOfficeHolder.Principal);

         screeningDataViewModelProperty.Value = new ScreeningDataViewModel(
                                                                            dataProvider,
                                                                            mainOfficeHolder.Principal);

         // Subscribed last, so a session change can only rebuild the classification child after
         // all three children exist.
         mainOfficeHolder.Principal.PropertyChanged += OnMainOfficePropertyChanged;
      }

      #endregion

      #region Public Properties

      public ScreeningAudiometryClassificationViewModel ScreeningAudiometryClassificationViewModel => (screeningAudiometryClassificationViewModelProperty.Value);

      public ScreeningTestViewModel ScreeningTestViewModel => (screeningTestViewModelProperty.Value);

      public ScreeningDataViewModel ScreeningDataViewModel => (screeningDataViewModelProperty.Value);

      #endregion

      #region Methods

      private static string GetPropertyName(Expression<Func<ScreeningViewModel, object>> propertyExpression)
      {
         return TypeUtil.GetPropertyName(propertyExpression);
      }

      /// <summary>
      /// Only a session change is handled. The provider's holder receives the new session, which
      /// the test and data children read through it, while the classification child is replaced by
      /// a new instance built on the same provider and main office.
      /// </summary>
      private void OnMainOfficePropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (e.PropertyName == MainOffice.SessionPropertyName)
         {
            sessionHolder.Principal = (IxtadorCore.Domain.ModelEntities.Session)MainOffice.Instance.Session;
            dataProvider.SessionHolder.Principal = sessionHolder.Principal;

            screeningAudiometryClassificationViewModelProperty.Value = new ScreeningAudiometryClassificationViewModel(
                                                                                                                       dataProvider,
                                                                                                                       mainOfficeHolder
                                                                                                                         .Principal);
         }
      }

      /// <summary>
      /// Detaches from the main office before disposing its holder, then disposes the session
      /// holder, which belongs to this instance alone.
      /// </summary>
      public override void Dispose()
      {
         base.Dispose();
         propertyFactory.Dispose();
         mainOfficeHolder.Principal.PropertyChanged -= OnMainOfficePropertyChanged;
         mainOfficeHolder.Dispose();
         sessionHolder.Dispose();
      }

      #endregion
   }
}
