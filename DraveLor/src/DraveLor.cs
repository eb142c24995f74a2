using Common;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace PackageInstall
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class DraveLor : EntityBase<DraveLor>
    {
        #region Public Static Fields
        public static string DefaultPacketInstalXmlName = "IxtadorPacketInstall.xml";

        public static string DefaultPacketExtension = "gsipkg";
        #endregion

        #region Private Fields

        private string idField;

        private System.DateTime timeStampField;

        private string fileNameField;

        private string descriptionField;

        private DraveLorInstaller installerField;

        private List<InstallPackageType> packagesField;

        private long xmlCrcField;

        private bool _shouldSerializexmlCrc,
            _shouldSerializeTimeStamp;

        #endregion

        #region Constructors
        public DraveLor()
        {
            packagesField = new List<InstallPackageType>();
            installerField = new DraveLorInstaller();
        }
        #endregion

        #region Public Properties
        public virtual string Id
        {
            get
            {
                return idField;
            }
            set
            {
                if (idField == value)
                {
                    return;
                }
                if (idField == null || !idField.Equals(value))
                {
                    idField = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        public virtual System.DateTime TimeStamp
        {
            get
            {
                return timeStampField;
            }
            set
            {
                if (!timeStampField.Equals(value))
                {
                    timeStampField = value;
                    OnPropertyChanged("TimeStamp");
                }
                _shouldSerializeTimeStamp = true;
            }
        }

        public virtual string FileName
        {
            get
            {
                return fileNameField;
            }
            set
            {
                if (fileNameField == value)
                {
                    return;
                }
                if (fileNameField == null || !fileNameField.Equals(value))
                {
                    fileNameField = value;
                    OnPropertyChanged("FileName");
                }
            }
        }

        public virtual string Description
        {
            get
            {
                return descriptionField;
            }
            set
            {
                if (descriptionField == value)
                {
                    return;
                }
                if (descriptionField == null || !descriptionField.Equals(value))
                {
                    descriptionField = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        public virtual DraveLorInstaller Installer
        {
            get
            {
                return installerField;
            }
            set
            {
                if (ReferenceEquals(installerField, value))
                {
                    return;
                }
                if (installerField == null || !installerField.Equals(value))
                {
                    installerField = value;
                    OnPropertyChanged("Installer");
                }
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("InstallPackage", IsNullable = false)]
        public virtual List<InstallPackageType> Packages
        {
            get
            {
                return packagesField;
            }
            set
            {
                if (ReferenceEquals(packagesField, value))
                {
                    return;
                }
                if (packagesField == null || !packagesField.Equals(value))
                {
                    packagesField = value;
                    OnPropertyChanged("Packages");
                }
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public virtual long xmlCrc
        {
            get
            {
                return xmlCrcField;
            }
            set
            {
                if (!xmlCrcField.Equals(value))
                {
                    xmlCrcField = value;
                    OnPropertyChanged("xmlCrc");
                }
                _shouldSerializexmlCrc = true;
            }
        }
        #endregion

        #region Serialization Methods
        public virtual bool ShouldSerializePackages()
        {
            return Packages != null && Packages.Count > 0;
        }

        public virtual bool ShouldSerializeTimeStamp()
        {
            if (_shouldSerializeTimeStamp)
            {
                return true;
            }
            return timeStampField != default(System.DateTime);
        }

        public virtual bool ShouldSerializexmlCrc()
        {
            if (_shouldSerializexmlCrc)
            {
                return true;
            }
            return xmlCrcField != 0L;
        }

        public virtual bool ShouldSerializeInstaller()
        {
            return installerField != null;
        }

        public virtual bool ShouldSerializeId()
        {
            return !string.IsNullOrEmpty(Id);
        }

        public virtual bool ShouldSerializeFileName()
        {
            return !string.IsNullOrEmpty(FileName);
        }

        public virtual bool ShouldSerializeDescription()
        {
            return !string.IsNullOrEmpty(Description);
        }
        #endregion


        #region Public Methods
        //Package Needs to have all Requirements true (most common)
        public virtual bool EvaluateRequirementsAllTrue(IIxtadorUpdaterDevice device, List<CanInstallTypeVersionReq> reqList, IxtadorPkgInstalls pkgInstalls)
        {
            var allTrue = false;
            foreach (var req in reqList)
            {
                switch (req.Type)
                {
                    case InstallType.Os:
                        allTrue = ExecuteIntegerCheckAllTrue(req.Compare, device.OsVersion);
                        break;
                    case InstallType.Eboot:
                        allTrue = ExecuteIntegerCheckAllTrue(req.Compare, device.EbootVersion);
                        break;
                    case InstallType.Firmware:
                        allTrue = ExecuteVersionCheckAllTrue(req.Compare, device.SoftwareVersion);
                        break;
                    case InstallType.AudDsp:
                        allTrue = ExecuteVersionCheckAllTrue(req.Compare, device.DspAudVersion);
                        break;
                    case InstallType.ImpDsp:
                        var impDevice = device as IIxtadorUpdaterImpDevice;
                        if (impDevice == null)
                        {
                            return false;
                        }
                        allTrue = ExecuteVersionCheckAllTrue(req.Compare, impDevice.DspImpVersion);
                        break;
                    case InstallType.Mcu:
                        allTrue = ExecuteIntegerCheckAllTrue(req.Compare, device.McuVersion);
                        break;
                    case InstallType.Install:
                        allTrue = ExecuteInstallsCheckAllTrue(req.Compare, pkgInstalls);
                        break;
                    default:
                        break;
                }
                if (!allTrue)
                {
                    break;
                }
            }
            return allTrue;
        }

        private bool ExecuteInstallsCheckAllTrue(List<CompareType> versionReqCompare, IxtadorPkgInstalls pkgInstalls)
        {
            var ret = false;
            try
            {
                ret = versionReqCompare.All(x =>
                {
                    switch (x.Type)
                    {
                        case ComparisonType.Equal:
                        case ComparisonType.LessThan:
                        case ComparisonType.LessThanEqual:
                        case ComparisonType.GreaterThan:
                        case ComparisonType.GreaterThanEqual:
                        case ComparisonType.NotEqual:
                            return false;
                        case ComparisonType.Has:
                            if (pkgInstalls == null)
                                return false;
                            return
                                pkgInstalls.Install.Any(
                                    y => (y.Value.ToLower() == x.Value.ToLower() && y.InstallDate.CompareTo(default(DateTime)) != 0));
                        case ComparisonType.HasNot:
                        if (pkgInstalls == null)
                            return true;
                        return
                            pkgInstalls.Install.All(
                                y => (y.Value.ToLower() != x.Value.ToLower()) || (y.InstallDate.CompareTo(default(DateTime)) == 0 && y.Retry > 0));
                        default:
                            return false;
                    }

                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return ret;
        }

        private bool ExecuteVersionCheckAllTrue(List<CompareType> versionReqCompare, string deviceVersionStr)
        {
            var ret = false;
            try
            {
                var deviceVersion = new Version(deviceVersionStr);
                ret = !versionReqCompare.Any(x =>
                {
                    var packageVersion = new Version(x.Value);
                    var compareValue = deviceVersion.CompareTo(packageVersion);

                    switch (x.Type)
                    {
                        case ComparisonType.Equal:
                            return !deviceVersion.Equals(packageVersion);
                        case ComparisonType.LessThan:
                            return compareValue >= 0;
                        case ComparisonType.LessThanEqual:
                            return compareValue > 0;
                        case ComparisonType.GreaterThan:
                            return compareValue <= 0;
                        case ComparisonType.GreaterThanEqual:
                            return compareValue < 0;
                        case ComparisonType.NotEqual:
                            return deviceVersion.Equals(packageVersion);
                        case ComparisonType.Has:
                        case ComparisonType.HasNot:
                            return false;
                        default:
                            return false;
                    }

                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return ret;
        }

        private bool ExecuteIntegerCheckAllTrue(List<CompareType> versionReqCompare, string deviceVersionStr)
        {
            var ret = false;
            try
            {
                int deviceVersion;
                if (!IntTryParse(deviceVersionStr, out deviceVersion))
                {
                    return false;
                }
                ret = !versionReqCompare.Any(x =>
                {
                    int packageVersion;
                    if (!IntTryParse(x.Value, out packageVersion))
                    {
                        return false;
                    }
                    var compareValue = deviceVersion.CompareTo(packageVersion);

                    switch (x.Type)
                    {
                        case ComparisonType.Equal:
                            return !deviceVersion.Equals(packageVersion);
                        case ComparisonType.LessThan:
                            return compareValue >= 0;
                        case ComparisonType.LessThanEqual:
                            return compareValue > 0;
                        case ComparisonType.GreaterThan:
                            return compareValue <= 0;
                        case ComparisonType.GreaterThanEqual:
                            return compareValue < 0;
                        case ComparisonType.NotEqual:
                            return deviceVersion.Equals(packageVersion);
                        case ComparisonType.Has:
                        case ComparisonType.HasNot:
                            return false;
                        default:
                            return false;
                    }

                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return ret;
        }

        //Package Needs to have any Requirements true (used in future: anyOsInRange etc.)
        public virtual bool EvaluateRequirementsAnyTrue(IIxtadorUpdaterDevice device, List<CanInstallTypeVersionReq> reqList)
        {
            var anyTrue = false;
            foreach (var req in reqList)
            {
                switch (req.Type)
                {
                    case InstallType.Os:
                        anyTrue = ExecuteIntegerCheckAnyTrue(req.Compare, device.OsVersion);
                        break;
                    case InstallType.Eboot:
                        anyTrue = ExecuteIntegerCheckAnyTrue(req.Compare, device.EbootVersion);
                        break;
                    case InstallType.Firmware:
                        anyTrue = ExecuteVersionCheckAnyTrue(req.Compare, device.SoftwareVersion);
                        break;
                    case InstallType.AudDsp:
                        anyTrue = ExecuteVersionCheckAnyTrue(req.Compare, device.DspAudVersion);
                        break;
                    case InstallType.ImpDsp:
                        var impDevice = device as IIxtadorUpdaterImpDevice;
                        if (impDevice == null)
                        {
                            return false;
                        }
                        anyTrue = ExecuteVersionCheckAnyTrue(req.Compare, impDevice.DspImpVersion);
                        break;
                    case InstallType.Mcu:
                        anyTrue = ExecuteIntegerCheckAnyTrue(req.Compare, device.McuVersion);
                        break;
                    default:
                        break;
                }
                if (!anyTrue)
                {
                    break;
                }
            }
            return anyTrue;
        }

        private bool ExecuteVersionCheckAnyTrue(List<CompareType> versionReqCompare, string deviceVersionStr)
        {
            var ret = false;
            try
            {
                var deviceVersion = new Version(deviceVersionStr);
                ret = versionReqCompare.Any(x =>
                {
                    var packageVersion = new Version(x.Value);
                    var compareValue = deviceVersion.CompareTo(packageVersion);

                    switch (x.Type)
                    {
                        case ComparisonType.Equal:
                            return deviceVersion.Equals(packageVersion);
                        case ComparisonType.LessThan:
                            return compareValue < 0;
                        case ComparisonType.LessThanEqual:
                            return compareValue <= 0;
                        case ComparisonType.GreaterThan:
                            return compareValue > 0;
                        case ComparisonType.GreaterThanEqual:
                            return compareValue >= 0;
                        case ComparisonType.NotEqual:
                            return !deviceVersion.Equals(packageVersion);
                        default:
                            return false;
                    }

                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return ret;
        }

        private bool ExecuteIntegerCheckAnyTrue(List<CompareType> versionReqCompare, string deviceVersionStr)
        {
            var ret = false;
            try
            {
                int deviceVersion;
                if (!IntTryParse(deviceVersionStr, out deviceVersion))
                {
                    return false;
                }
                ret = versionReqCompare.Any(x =>
                {
                    int packageVersion;
                    if (!IntTryParse(x.Value, out packageVersion))
                    {
                        return false;
                    }
                    var compareValue = deviceVersion.CompareTo(packageVersion);

                    switch (x.Type)
                    {
                        case ComparisonType.Equal:
                            return deviceVersion.Equals(packageVersion);
                        case ComparisonType.LessThan:
                            return compareValue < 0;
                        case ComparisonType.LessThanEqual:
                            return compareValue <= 0;
                        case ComparisonType.GreaterThan:
                            return compareValue > 0;
                        case ComparisonType.GreaterThanEqual:
                            return compareValue >= 0;
                        case ComparisonType.NotEqual:
                            return !deviceVersion.Equals(packageVersion);
                        default:
                            return false;
                    }

                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return ret;
        }

        public virtual bool HasPackageToInstall(IIxtadorUpdaterDevice device, IxtadorPkgInstalls pkgInstalls)
        {
            return Packages.Any(package => EvaluateRequirementsAllTrue(device, package.CanInstall, pkgInstalls));
        }
        #endregion

        #region Private Methods
        private bool IntTryParse(string deviceVersionStr, out int deviceVersion)
        {
            try
            {
                deviceVersion = int.Parse(deviceVersionStr);
            }
            catch (Exception)
            {
                Console.WriteLine(@"Error int parsing string");
                deviceVersion = 0;
                return false;
            }
            return true;
        }
        #endregion


        #region Public Static Methods
        public long EvaluateXmlCrc()
        {
            long result = 0;
            try
            {
                var dataObj = Deserialize(Serialize());
                dataObj.xmlCrc = 0;
                var serializedData = dataObj.Serialize(Encoding.UTF8);

                Crc32 crc32 = new Crc32();
                using (var memoryStream = new MemoryStream())
                {
                    var streamWriter = new StreamWriter(memoryStream);
                    streamWriter.Write(serializedData);
                    streamWriter.Flush();
                    memoryStream.Position = 0;
                    result = crc32.GetCrc32(memoryStream);
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        private void SaveStrToFile(string dataString)
        {
            StreamWriter dbgCrcMemFile = null;
            var path = @"\Temp\crc.txt";
            try
            {
                dbgCrcMemFile = new StreamWriter(path, false, Encoding.UTF8);
                dbgCrcMemFile.WriteLine(dataString);
                dbgCrcMemFile.Close();
            }
            finally
            {
                dbgCrcMemFile?.Dispose();
            }
        }

        public void SaveBundlePkg(string filePath, string bundlContentDir, string zipPassword)
        {
            using (var outFile = new ZipFile(filePath, Encoding.UTF8))
            {
                outFile.Encryption = EncryptionAlgorithm.PkzipWeak;
                outFile.Password = zipPassword;
                outFile.AddFiles(Directory.GetFiles(bundlContentDir), string.Empty);
                outFile.Save();
            }
        }

        public static DraveLor LoadBundleXmlFromBundle(string selectedBundleFile, string zipPassword)
        {
            DraveLor result = null;
            using (var inFile = ZipFile.Read(selectedBundleFile))
            {
                inFile.Encryption = EncryptionAlgorithm.PkzipWeak;
                inFile.Password = zipPassword;
                var xmlEntry = inFile.Entries.FirstOrDefault(x => x.FileName == DefaultPacketInstalXmlName);
                if (xmlEntry != null)
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        xmlEntry.Extract(memoryStream);
                        memoryStream.Position = 0;
                        result = Deserialize(memoryStream);
                    }
                }
            }
            return result;
        }

        public static IxtadorUpdateSettings LoadUpdateSettingsFromDirectory(string directoryPath, string zipPassword)
        {
            if (!Directory.Exists(directoryPath))
            {
                return null;
            }
            var packageFiles = Directory.GetFiles(directoryPath, "*." + DefaultPacketExtension).ToList();
            if (!packageFiles.Any())
            {
                return null;
            }
            var updateSettings = new IxtadorUpdateSettings
            {
                Created = DateTime.Now,
                Id = Guid.NewGuid().ToString(),
                ComputerName = Environment.MachineName
            };
            using (var memoryStream = new MemoryStream())
            {
                foreach (var packageFile in packageFiles)
                {
                    using (var inFile = ZipFile.Read(packageFile))
                    {
                        try
                        {
                            inFile.Encryption = EncryptionAlgorithm.PkzipWeak;
                            inFile.Password = zipPassword;
                            var xmlEntry = inFile.Entries.FirstOrDefault(x => x.FileName == DefaultPacketInstalXmlName);
                            if (xmlEntry == null)
                            {
                                continue;
                            }
                            xmlEntry.Extract(memoryStream);
                            memoryStream.Position = 0;
                            updateSettings.IxtadorUpdates.Add(Deserialize(memoryStream));
                        }
                        catch (Exception)
                        {
                        }
                        memoryStream.SetLength(0);
                    }
                }
            }
            return updateSettings;
        }
        #endregion
    }
}
