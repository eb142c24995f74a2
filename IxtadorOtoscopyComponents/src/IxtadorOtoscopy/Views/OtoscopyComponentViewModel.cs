/*
 * Backs the otoscopy graph report component: it exposes image type, timestamp, comments and an
 * embedded VideoOtoscopyViewModel as observable properties created through a PropertyFactory. The
 * constructor scans the session's tests for the first Otoscopy whose ear matches the configured
 * layout, takes its first detail with the configured image type, and seeds the label, comments and
 * timestamp from it. PrincipalHolder subscriptions on the configuration and its two display
 * options re-raise change notifications for EarHeader, ImageType, DisplayComment and
 * DisplayDateTime. Dispose removes those handlers, disposes the video view models it created, and
 * disposes the configuration itself only outside design mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorOtoscopy.Properties;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Views.Otoscopy;

namespace ValbeLia.IxtadorOtoscopy.Views
{
    public class OtoscopyComponentViewModel : ReportComponentViewModel
    {
        /// <summary>
        /// Wraps the configuration so handlers for single properties can be attached here and
        /// detached again in Dispose.
        /// </summary>
        private readonly PrincipalHolder<OtoscopyGraphConfiguration> configurationHolder;
        private readonly PropertyFactory<OtoscopyComponentViewModel> propertyFactory;

        // VideoOtoscopyViewModel
        private readonly string VideoOtoscopyViewModelPropertyName = GetPropertyName(p => p.VideoOtoscopyViewModel);
        private readonly Property<VideoOtoscopyViewModel> videoOtoscopyViewModelProperty;

        // ImageType
        private readonly string ImageTypePropertyName = GetPropertyName(p => p.ImageType);
        /// <summary>
        /// Starts as the image type's Moniker; replaced by the matching detail's Label when one is
        /// found, and by LinguaFranca on design-mode changes.
        /// </summary>
        private readonly Property<string> imageTypeProperty;

        // ImageDateTime
        private readonly string ImageDateTimePropertyName = GetPropertyName(p => p.ImageDateTime);
        /// <summary>
        /// Defaults to today's date at midnight; a matching detail's timestamp replaces it,
        /// truncated to whole seconds.
        /// </summary>
        private readonly Property<DateTime> imageDateTimeProperty;

        // Comment
        private readonly string CommentsPropertyName = GetPropertyName(p => p.Comments);
        /// <summary>
        /// Starts as the resource comments phrase, and matching detail comments are appended to it
        /// with no separator in between.
        /// </summary>
        private readonly Property<string> commentsProperty;

        // is display the comment on the graph
        private readonly PrincipalHolder<Option> displayCommentHolder;

        // is display the date and time on the graph
        private readonly PrincipalHolder<Option> displayImageDateTimeHolder;

        // data provider
        private readonly IDataProvider dataProvider;

        // create list of VideoOtoscopyViewModel objects
        private readonly List<VideoOtoscopyViewModel> videoOtoscopyViewModelList;

        //===========================================================
        // OtoscopyComponentViewModel class constructor 
        //===========================================================
        public OtoscopyComponentViewModel(OtoscopyGraphConfiguration configuration, IDataProvider dataProvider)
        {

            // Both arguments are checked before any field is set or any handler is attached.
            ArgumentUtil.VerifyMandatoryArgument(configuration, nameof(configuration));
            ArgumentUtil.VerifyMandatoryArgument(dataProvider, nameof(dataProvider));

            // designMode is a base-class field; it gates the ImageType sync in
            // Principal_PropertyChanged and the configuration disposal in Dispose.
            designMode = dataProvider.IsDesignTime;

            this.dataProvider = dataProvider;
            configurationHolder = new PrincipalHolder<OtoscopyGraphConfiguration>(configuration) { Principal = configuration };
            // This raw PropertyChanged subscription is separate from the holder's Add handlers: on
            // an ImageType change one copies LinguaFranca in design mode, the other re-raises
            // ImageType.
            configurationHolder.Principal.PropertyChanged += Principal_PropertyChanged;
            configurationHolder.Add(p => p.Layout, EarHeaderChanged);
            configurationHolder.Add(p => p.ImageType, ImageTypeChanged);

            // Each option holder watches IsSelected on the Option object read from the
            // configuration at this moment.
            displayCommentHolder = new PrincipalHolder<Option>(configurationHolder.Principal.OtoscopyGraphOptions.Comments);
            displayCommentHolder.Add(p => p.IsSelected, DisplayCommentChanged);

            displayImageDateTimeHolder = new PrincipalHolder<Option>(configurationHolder.Principal.OtoscopyGraphOptions.DateTime);
            displayImageDateTimeHolder.Add(p => p.IsSelected, DisplayImageDateTimeChanged);

            // create list of VideoOtoscopyViewModel objects
            videoOtoscopyViewModelList = new List<VideoOtoscopyViewModel>();

            // create property factory that will create us a group of properties for this component
            propertyFactory = new PropertyFactory<OtoscopyComponentViewModel>(OnPropertyChangedEvent);
            // The properties are created before the test scan because the scan reads and writes
            // Comments and ImageType through them.
            propertyFactory.CreateProperty(ImageTypePropertyName, out imageTypeProperty, configurationHolder.Principal.ImageType.Moniker);
            propertyFactory.CreateProperty(CommentsPropertyName, out commentsProperty, Resource.CommentsPhrase);
            // Keeps only the date part of the current time, e.g. 14:30 on a given day becomes
            // midnight of that day.
            propertyFactory.CreateProperty(ImageDateTimePropertyName, out imageDateTimeProperty, new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day));

            // ToList never returns null, so the null-conditional Count check below only skips an
            // empty session.
            List<Test> tests = dataProvider.Session.Tests.ToList();

            bool itemFound = false;
            DateTime testDateTime = DateTime.MinValue;
            if (tests?.Count > 0)
            {
                foreach (Test test in tests)
                {
                    if (!(test is Otoscopy otoscopy))
                    {
                        continue;
                    }

                    // itemFound skips every later test once a match exists; otherwise the test's
                    // Ear must equal the configured Layout.
                    if (itemFound || !Equals(otoscopy.Ear, configuration.Layout))
                    {
                        continue;
                    }

                    List<OtoscopyDetail> otos = otoscopy.OtoscopyDetails.ToList();

                    // A test with no details is passed over, so a later test for the same ear can
                    // still supply the match.
                    if (otos.Count <= 0)
                    {
                        continue;
                    }

                    foreach (OtoscopyDetail item in otos)
                    {
                        // compare the two otoscopy types
                        if (!Equals(item.ImageType, configuration.ImageType))
                        {
                            continue;
                        }

                        // The first detail whose image type equals the configured one wins; the
                        // inner break ends the detail loop and itemFound ends the outer one.
                        testDateTime = item.TimeStamp;
                        if (!string.IsNullOrEmpty(item.Comments))
                        {
                            // Appends to the current value, so the resource phrase stays as a
                            // prefix, e.g. phrase P and comment C give PC.
                            Comments = Comments + item.Comments;
                        }

                        // The assignment is skipped when the label already equals the current
                        // value.
                        if (!Equals(item.Label, imageTypeProperty.Value))
                        {
                            imageTypeProperty.Value = item.Label;
                        }

                        itemFound = true;
                        break;
                    }
                }
            }

            if (itemFound)
            {
                // Milliseconds are dropped, e.g. 10:15:30.750 becomes 10:15:30, and a MinValue
                // timestamp falls back to today's date; with no match the default set above
                // remains.
                ImageDateTime = testDateTime != DateTime.MinValue
                                ? new DateTime(testDateTime.Year, testDateTime.Month, testDateTime.Day, testDateTime.Hour, testDateTime.Minute, testDateTime.Second)
                                : new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            }

            // Created last, after the scan, and recorded in videoOtoscopyViewModelList by the
            // helper so Dispose can release it.
            propertyFactory.CreateProperty(VideoOtoscopyViewModelPropertyName, out videoOtoscopyViewModelProperty, CreateVideoOtoscopyViewModel(configuration, dataProvider));
        }

        /// <summary>
        /// When the ImageType is changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void Principal_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Matches the property by its literal name, and only design mode acts on it.
            if (Equals(e.PropertyName, "ImageType"))
            {
                if (designMode)
                {
                    // If the sender is not an OtoscopyGraphConfiguration, the holder's own
                    // principal supplies the new image type.
                    if (!(sender is OtoscopyGraphConfiguration item))
                    {
                        if (!Equals(ImageType, configurationHolder.Principal.ImageType.LinguaFranca))
                        {
                            ImageType = configurationHolder.Principal.ImageType.LinguaFranca;
                        }
                    }
                    else
                    {
                        // LinguaFranca is used here rather than the Moniker used at construction,
                        // and it is assigned only when it differs.
                        if (!Equals(ImageType, item.ImageType.LinguaFranca))
                        {
                            ImageType = item.ImageType.LinguaFranca;
                        }
                    }
                }
            }
        }

        //===========================================================
        // properties
        //===========================================================
        public string EarHeader => configurationHolder.Principal.Layout.LinguaFranca;

        public string ImageType
        {
            get => imageTypeProperty.Value;
            set => imageTypeProperty.Value = value;
        }

        /// <summary>
        /// Reads and writes go straight to the configuration's option; the change notification
        /// comes from DisplayCommentChanged through displayCommentHolder, not from this setter.
        /// </summary>
        public bool DisplayComment
        {
            get => configurationHolder.Principal.OtoscopyGraphOptions.Comments.IsSelected;
            set => configurationHolder.Principal.OtoscopyGraphOptions.Comments.IsSelected = value;
        }

        /// <summary>
        /// Same pattern as DisplayComment, with DisplayImageDateTimeChanged raising the
        /// DisplayDateTime notification.
        /// </summary>
        public bool DisplayDateTime
        {
            get => configurationHolder.Principal.OtoscopyGraphOptions.DateTime.IsSelected;
            set => configurationHolder.Principal.OtoscopyGraphOptions.DateTime.IsSelected = value;
        }

        public DateTime ImageDateTime
        {
            get => imageDateTimeProperty.Value;
            set => imageDateTimeProperty.Value = value;
        }

        public string Comments
        {
            get => commentsProperty.Value;
            set => commentsProperty.Value = value;
        }

        public VideoOtoscopyViewModel VideoOtoscopyViewModel
        {
            get => videoOtoscopyViewModelProperty.Value;
            set => videoOtoscopyViewModelProperty.Value = value;
        }

        //===========================================================
        // retrieve the property name
        //===========================================================
        private static string GetPropertyName(Expression<Func<OtoscopyComponentViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        //===========================================================
        // CreateVideoOtoscopyViewModel 
        // A helper method to create a VideoOtoscopyViewModel object.
        //===========================================================
        private VideoOtoscopyViewModel CreateVideoOtoscopyViewModel(OtoscopyGraphConfiguration configuration, IDataProvider dataProvider)
        {
            // Every instance built here goes into the list, so Dispose can release all of them.
            VideoOtoscopyViewModel tempvideoOtoscopyViewModel = new VideoOtoscopyViewModel(configuration, dataProvider);
            videoOtoscopyViewModelList.Add(tempvideoOtoscopyViewModel);
            return tempvideoOtoscopyViewModel;
        }

        //===========================================================
        // Dispose()
        // Method to dispose this object.
        //===========================================================
        public override void Dispose()
        {
            // Handlers are detached before the holders themselves are disposed further down.
            configurationHolder.Remove(p => p.Layout, EarHeaderChanged);
            configurationHolder.Remove(p => p.ImageType, ImageTypeChanged);
            displayCommentHolder.Remove(p => p.IsSelected, DisplayCommentChanged);
            displayImageDateTimeHolder.Remove(p => p.IsSelected, DisplayImageDateTimeChanged);

            // Dispose of list of VideoOtoscopyViewModel objects
            foreach (VideoOtoscopyViewModel temp in videoOtoscopyViewModelList)
            {
                // The null-conditional call tolerates null entries in the list.
                temp?.Dispose();
            }

            // In design mode the configuration is left undisposed; outside it, this view model
            // disposes the configuration it was given.
            if (!designMode)
            {
                configurationHolder?.Principal?.Dispose();
            }

            configurationHolder?.Dispose();
            displayCommentHolder?.Dispose();
            displayImageDateTimeHolder?.Dispose();
            videoOtoscopyViewModelProperty?.Value?.Dispose();
            // The factory is disposed after the property values have been read and released above.
            propertyFactory.Dispose();
            base.Dispose();
        }

        //===========================================================
        //EarHeader
        //===========================================================
        private void EarHeaderChanged(object sender, PropertyChangedEventArgs args)
        {
            // Re-raises the change under this view model's name, so bindings to EarHeader refresh
            // when the configuration's Layout changes.
            RaisePropertyChangedEvent(GetPropertyName(p => p.EarHeader));
        }

        //===========================================================
        // ImageType
        //===========================================================
        private void ImageTypeChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only notifies; the ImageType property value itself changes only through
            // Principal_PropertyChanged in design mode or the constructor's scan.
            RaisePropertyChangedEvent(GetPropertyName(p => p.ImageType));
        }

        //===========================================================
        // DisplayComment
        //===========================================================
        private void DisplayCommentChanged(object sender, PropertyChangedEventArgs args)
        {
            // Fired by displayCommentHolder when the Comments option's IsSelected changes.
            RaisePropertyChangedEvent(GetPropertyName(x => x.DisplayComment));
        }


        //===========================================================
        // DisplayImageDateTime
        //===========================================================
        private void DisplayImageDateTimeChanged(object sender, PropertyChangedEventArgs args)
        {
            // Raises DisplayDateTime, the public name, even though the handler and holder are
            // named after ImageDateTime.
            RaisePropertyChangedEvent(GetPropertyName(x => x.DisplayDateTime));
        }
    }
}
