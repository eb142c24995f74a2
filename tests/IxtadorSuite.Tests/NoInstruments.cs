using System;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

namespace IxtadorSuite.Tests
{
    /// <summary>
    /// No audiometer or tympanometer is configured while it lives (the instrument service's named
    /// pipes do not run on Mono); the suite's configuration gets its choices back after.
    /// </summary>
    internal sealed class NoInstruments : IDisposable
    {
        private readonly AudiometryConnectionChoices audiometryConnection;
        private readonly TympanometryConnectionChoices tympanometryConnection;

        public NoInstruments()
        {
            var general = Configuration.Instance.GeneralConfiguration;
            audiometryConnection = general.AudiometryConnection;
            tympanometryConnection = general.TympanometryConnection;
            general.AudiometryConnection = AudiometryConnectionChoices.None;
            general.TympanometryConnection = TympanometryConnectionChoices.None;
        }

        public void Dispose()
        {
            var general = Configuration.Instance.GeneralConfiguration;
            general.AudiometryConnection = audiometryConnection;
            general.TympanometryConnection = tympanometryConnection;
        }
    }
}
