/*
 * OAE graph settings: an Ear value as layout, a GraphLayout, and graph and test summary option
 * sets.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.IxtadorSuiteCore.Views.OAE.Configuration
{
    public interface IOaeGraphConfiguration
    {
        Ear Layout { get; set; }

        GraphLayout GraphLayout { get; set; }
        OaeGraphOptions OaeGraphOptions { get; set; }
        OaeTestSummaryOptions OaeTestSummaryOptions { get; set; }
    }
}
