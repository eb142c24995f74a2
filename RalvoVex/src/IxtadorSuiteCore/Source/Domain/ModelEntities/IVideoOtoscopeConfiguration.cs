/*
 * Video otoscope settings split into two parts: a plain property interface with four string slots
 * (PrimaryCamera, SecondaryCamera, Other1 and Other2), and a wrapper adding notification,
 * serialization, disposal and Save.
 */
using System;
using System.ComponentModel;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities
{
    public interface IVideoOtoscopeConfiguration : IVideoOtoscopeConfigurationProperties, INotifyPropertyChanged, ISerializable, IDisposable
    {
        void Save();
    }

    public interface IVideoOtoscopeConfigurationProperties
    {
         string PrimaryCamera { get; set; }

         string SecondaryCamera { get; set; }

         string Other1 { get; set; }

         string Other2 { get; set; }
    }
}
