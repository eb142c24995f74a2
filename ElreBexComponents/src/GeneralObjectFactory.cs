/*
 * Registers a constructor delegate for each report component, configuration, options and
 * session-info type under its simple class name, so one factory can build any of them from an
 * object source. The constructor runs the registration, so every entry is in place before any
 * caller can use the instance. Lookup and the behaviour of Add come from the ObjectFactory base
 * class.
 */
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.ElreBex.Model.Components;
using ValbeLia.ElreBex.Model.Configuration;
using System.ComponentModel.Composition;

namespace ValbeLia.ElreBex
{
    /// <summary>
    /// Exported under the IObjectFactory contract, not its own class type, so MEF imports that ask
    /// for IObjectFactory can receive this factory.
    /// </summary>
    [Export(typeof(IObjectFactory))]
    public class GeneralObjectFactory : ObjectFactory
    {
        public GeneralObjectFactory()
        {
            Initialize();
        }

        /// <summary>
        /// Each registration pairs a string key with a lambda that builds the object only when
        /// called, passing the given object source straight to that type's constructor.
        /// </summary>
        private void Initialize()
        {
            // Keys come from nameof, which yields the bare class name without its namespace:
            // nameof(LineComponent) is "LineComponent". Renaming a class therefore changes the key
            // it is registered under.
            Add(nameof(LineComponent), objectSource => new LineComponent(objectSource));
            Add(nameof(LineConfiguration), objectSource => new LineConfiguration(objectSource));
            Add(nameof(LogoComponent), objectSource => new LogoComponent(objectSource));
            Add(nameof(GraphicComponent), objectSource => new GraphicComponent(objectSource));
            Add(nameof(PageNumberComponent), objectSource => new PageNumberComponent(objectSource));
            Add(nameof(PageNumberConfiguration), objectSource => new PageNumberConfiguration(objectSource));
            Add(nameof(FacilityInformationComponent), objectSource => new FacilityInformationComponent(objectSource));
            Add(nameof(FacilityInformationConfiguration), objectSource => new FacilityInformationConfiguration(objectSource));
            Add(nameof(FacilityOptions), objectSource => new FacilityOptions(objectSource));
            Add(nameof(PatientInformationComponent), objectSource => new PatientInformationComponent(objectSource));
            Add(nameof(PatientInformationConfiguration), objectSource => new PatientInformationConfiguration(objectSource));
            Add(nameof(PatientInformationOptions), objectSource => new PatientInformationOptions(objectSource));
            Add(nameof(TextComponent), objectSource => new TextComponent(objectSource));
            Add(nameof(TextConfiguration), objectSource => new TextConfiguration(objectSource));
            Add(nameof(ApprovalBlockComponent), objectSource => new ApprovalBlockComponent(objectSource));
            Add(nameof(ApprovalBlockConfiguration), objectSource => new ApprovalBlockConfiguration(objectSource));
            Add(nameof(ApprovalBlockOptions), objectSource => new ApprovalBlockOptions(objectSource));
            Add(nameof(DateTimeComponent), objectSource => new DateTimeComponent(objectSource));
            Add(nameof(DateTimeConfiguration), objectSource => new DateTimeConfiguration(objectSource));
            // The comments and session-info types below are registered without a matching
            // configuration or options entry, unlike the component groups above.
            Add(nameof(ClinicalCommentsComponent), objectSource => new ClinicalCommentsComponent(objectSource));
            Add(nameof(SessionCommentsComponent), objectSource => new SessionCommentsComponent(objectSource));
            Add(nameof(GeneralSessionInfo), objectSource => new GeneralSessionInfo(objectSource));
            Add(nameof(ClinicalSessionInfo), objectSource => new ClinicalSessionInfo(objectSource));
            Add(nameof(UserDefinedFieldsComponent), objectSource => new UserDefinedFieldsComponent(objectSource));
            Add(nameof(UserDefinedFieldsConfiguration), objectSource => new UserDefinedFieldsConfiguration(objectSource));
            Add(nameof(UserDefinedFieldsOptions), objectSource => new UserDefinedFieldsOptions(objectSource));
            Add(nameof(SessionDateTimeComponent), objectSource => new SessionDateTimeComponent(objectSource));
            Add(nameof(SessionDateTimeConfiguration), objectSource => new SessionDateTimeConfiguration(objectSource));
        }
    }
}
