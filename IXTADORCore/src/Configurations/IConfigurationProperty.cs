/*
 * Declares a configuration entry contract: a moniker, an integer position, and a flag telling
 * whether the entry is configured.
 */
using System.ComponentModel.DataAnnotations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Configurations
{ 
    public interface IConfigurationProperty
    {

        string PropertyMoniker { get; set; }

        int Position { get; set; }

        bool IsConfigured { get; set; }
    }

}
