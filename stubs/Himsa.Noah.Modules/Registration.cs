// Stand-in for the Noah host's module registration (Himsa.Noah.Modules, not served). The host's
// register of modules is held in memory for the life of the process: nothing is written to a Noah
// installation.
using System;
using System.Collections.Generic;

namespace Himsa.Noah.Modules
{
    public class RegistrationData : IDisposable
    {
        public string ModuleName { get; set; }

        public int ModuleCategory { get; set; }

        public string ExePath { get; set; }

        public int ManufacturerId { get; set; }

        public int ManufacturerModuleId { get; set; }

        public string ButtonDLLPath { get; set; }

        public string HelpPath { get; set; }

        public string PrintHandler { get; set; }

        public bool Show { get; set; }

        public List<Registration.DataType> ActionMake { get; set; }

        public List<Registration.DataType> ActionShow { get; set; }

        public object Protocols { get; set; }

        public string IMCServer { get; set; }

        public string UninstallCmd { get; set; }

        public string Version { get; set; }

        public void Dispose()
        {
        }
    }

    public class Registration : IDisposable
    {
        private static readonly Dictionary<Tuple<int, int>, RegistrationData> Modules = new Dictionary<Tuple<int, int>, RegistrationData>();

        public class DataType
        {
            public short DataTypeCode { get; set; }

            public short DataFmtStd { get; set; }
        }

        /// <summary>Registers a module; a module registered already is refused.</summary>
        public bool RegisterModule(RegistrationData data)
        {
            var key = Tuple.Create(data.ManufacturerId, data.ManufacturerModuleId);
            lock (Modules)
            {
                if (Modules.ContainsKey(key))
                {
                    return false;
                }
                Modules[key] = data;
            }
            return true;
        }

        /// <summary>Removes a module's registration; false when it was not registered.</summary>
        public bool UnRegisterModule(int manufacturerId, int manufacturerModuleId)
        {
            lock (Modules)
            {
                return Modules.Remove(Tuple.Create(manufacturerId, manufacturerModuleId));
            }
        }

        public void Dispose()
        {
        }
    }
}
