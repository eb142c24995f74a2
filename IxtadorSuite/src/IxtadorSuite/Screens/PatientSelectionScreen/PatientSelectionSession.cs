/*
 * Wraps one Session for the patient selection screen, adding four bindable per-test-type selection
 * flags beside read-only pass-throughs. The Has* flags query the session's tests on every read and
 * raise no change notification. Each Is*Selected flag lives in a Property<bool> created by a
 * PropertyFactory and raises a change event when set. Dispose releases only that factory, leaving
 * the session to its owner.
 */
using System;
using System.Linq;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Screens.PatientSelectionScreen
{
    public class PatientSelectionSession : NotifyPropertyChanged, IDisposable
    {
        #region ***** statices *****

        /// <summary>
        /// The name is taken from the property expression, so it follows a rename of the property.
        /// It is passed both to the factory and to the setter's change event.
        /// </summary>
        public static string IsAudiometrySelectedPropertyName = TypeUtil.GetPropertyName<PatientSelectionSession>(x => x.IsAudiometrySelected);
        public static string IsTympanometrySelectedPropertyName = TypeUtil.GetPropertyName<PatientSelectionSession>(x => x.IsTympanometrySelected);
        public static string IsOaeSelectedPropertyName = TypeUtil.GetPropertyName<PatientSelectionSession>(x => x.IsOaeSelected);
        /// <summary>
        /// Unlike the three names above, this one is a literal and does not follow a rename of
        /// IsOtoscopySelected.
        /// </summary>
        public static string IsOtoscopySelectedPropertyName = "IsOtoscopySelected";

        #endregion

        #region ***** attributes *****

        private readonly Property<bool> isAudiometrySelectedProperty;
        private readonly Property<bool> isTympanometrySelectedProperty;
        private readonly Property<bool> isOaeSelectedProperty;
        private readonly Property<bool> isOtoscopySelectedProperty;
        /// <summary>
        /// The session is not disposed here and is not null-checked, so a null session fails only
        /// when a member reads it.
        /// </summary>
        private readonly Session session;
        /// <summary>
        /// Must exist before the constructor's CreateProperty calls; it is the only object Dispose
        /// releases.
        /// </summary>
        private readonly PropertyFactory<PatientSelectionSession> propertyFactory;

        #endregion

        #region ***** constructors *****

        public PatientSelectionSession(Session session)
        {
            this.session = session;
            this.propertyFactory = new PropertyFactory<PatientSelectionSession>();
            // Each call assigns the readonly backing field through out, which the language allows
            // only inside a constructor, and starts the flag at false.
            this.propertyFactory.CreateProperty(IsAudiometrySelectedPropertyName, out this.isAudiometrySelectedProperty, false);
            this.propertyFactory.CreateProperty(IsTympanometrySelectedPropertyName, out this.isTympanometrySelectedProperty, false);
            this.propertyFactory.CreateProperty(IsOaeSelectedPropertyName, out this.isOaeSelectedProperty, false);
            this.propertyFactory.CreateProperty(IsOtoscopySelectedPropertyName, out this.isOtoscopySelectedProperty, false);
        }

        #endregion

        #region ***** properties *****

        public Session Session
        {
            get
            {
                return this.session;
            }
        }

        public bool HasAudiometry
        {
            get
            {
                // FindTests runs anew on each read, so the result tracks the session's current
                // tests; Any stops at the first match.
                return this.session.FindTests<Audiometry>().Any();
            }
        }

        public bool HasTympanometry
        {
            get
            {
                return this.session.FindTests<Tympanometry>().Any();
            }
        }

        public bool HasOae
        {
            get
            {
                return this.session.FindTests<OAEScreenerTest>().Any();
            }
        }

        public bool HasOtoscopy
        {
            get
            {
                return this.session.FindTests<Otoscopy>().Any();
            }
        }

        public bool IsLocked
        {
            get
            {
                return this.session.IsLocked;
            }
        }

        public DateTime CreationDate
        {
            get
            {
                return this.session.CreationDate;
            }
        }

        public Guid EntityId
        {
            get
            {
                return this.session.EntityId;
            }
        }

        public bool IsAudiometrySelected
        {
            get
            {
                return this.isAudiometrySelectedProperty.Value;
            }
            set
            {
                this.isAudiometrySelectedProperty.Value = value;
                // Raised on every assignment without comparing to the old value, using the same
                // name the property was registered under.
                this.RaisePropertyChangedEvent(IsAudiometrySelectedPropertyName);
            }
        }

        public bool IsTympanometrySelected
        {
            get
            {
                return this.isTympanometrySelectedProperty.Value;
            }
            set
            {
                this.isTympanometrySelectedProperty.Value = value;
                this.RaisePropertyChangedEvent(IsTympanometrySelectedPropertyName);
            }
        }

        public bool IsOaeSelected
        {
            get
            {
                return this.isOaeSelectedProperty.Value;
            }
            set
            {
                this.isOaeSelectedProperty.Value = value;
                this.RaisePropertyChangedEvent(IsOaeSelectedPropertyName);
            }
        }

        public bool IsOtoscopySelected
        {
            get
            {
                return this.isOtoscopySelectedProperty.Value;
            }
            set
            {
                this.isOtoscopySelectedProperty.Value = value;
                this.RaisePropertyChangedEvent(IsOtoscopySelectedPropertyName);
            }
        }

        #endregion

        #region ***** dispose *****

        public void Dispose()
        {
            this.propertyFactory.Dispose();
        }
        #endregion
    }
}
