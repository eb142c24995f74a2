using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Ionic.Zip;


namespace PackageInstall
{
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public partial class IxtadorUpdateSettings : EntityBase<IxtadorUpdateSettings>
    {
        public static string DefaultPacketInstalXmlName = "IxtadorPacketInstall.xml";

        private System.DateTime createdField;

        private System.DateTime lastCheckField;

        private System.DateTime lastDisplayedField;

        private string computerNameField;

        private string idField;

        private System.Collections.Generic.List<DraveLor> ixtadorUpdatesField;

        private bool _shouldSerializeCreated;

        private bool _shouldSerializeLastCheck;

        private bool _shouldSerializeLastDisplayed;

        public IxtadorUpdateSettings()
        {
            this.ixtadorUpdatesField = new System.Collections.Generic.List<DraveLor>();
        }

        public virtual System.DateTime Created
        {
            get
            {
                return this.createdField;
            }
            set
            {
                if ((this.createdField.Equals(value) != true))
                {
                    this.createdField = value;
                    this.OnPropertyChanged("Created");
                }
                this._shouldSerializeCreated = true;
            }
        }

        public virtual System.DateTime LastCheck
        {
            get
            {
                return this.lastCheckField;
            }
            set
            {
                if ((this.lastCheckField.Equals(value) != true))
                {
                    this.lastCheckField = value;
                    this.OnPropertyChanged("LastCheck");
                }
                this._shouldSerializeLastCheck = true;
            }
        }

        public virtual System.DateTime LastDisplayed
        {
            get
            {
                return this.lastDisplayedField;
            }
            set
            {
                if ((this.lastDisplayedField.Equals(value) != true))
                {
                    this.lastDisplayedField = value;
                    this.OnPropertyChanged("LastDisplayed");
                }
                this._shouldSerializeLastDisplayed = true;
            }
        }

        public virtual string ComputerName
        {
            get
            {
                return this.computerNameField;
            }
            set
            {
                if ((object.ReferenceEquals(this.computerNameField, value) != true))
                {
                    if ((this.computerNameField == null))
                    {
                        this.computerNameField = value;
                        this.OnPropertyChanged("ComputerName");
                    }
                    else
                    {
                        if ((this.computerNameField.Equals(value) != true))
                        {
                            this.computerNameField = value;
                            this.OnPropertyChanged("ComputerName");
                        }
                    }
                }
            }
        }

        public virtual string Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                if ((object.ReferenceEquals(this.idField, value) != true))
                {
                    if ((this.idField == null))
                    {
                        this.idField = value;
                        this.OnPropertyChanged("Id");
                    }
                    else
                    {
                        if ((this.idField.Equals(value) != true))
                        {
                            this.idField = value;
                            this.OnPropertyChanged("Id");
                        }
                    }
                }
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Updates", IsNullable = false)]
        public virtual System.Collections.Generic.List<DraveLor> IxtadorUpdates
        {
            get
            {
                return this.ixtadorUpdatesField;
            }
            set
            {
                if ((object.ReferenceEquals(this.ixtadorUpdatesField, value) != true))
                {
                    if ((this.ixtadorUpdatesField == null))
                    {
                        this.ixtadorUpdatesField = value;
                        this.OnPropertyChanged("IxtadorUpdates");
                    }
                    else
                    {
                        if ((this.ixtadorUpdatesField.Equals(value) != true))
                        {
                            this.ixtadorUpdatesField = value;
                            this.OnPropertyChanged("IxtadorUpdates");
                        }
                    }
                }
            }
        }

        public virtual bool ShouldSerializeIxtadorUpdates()
        {
            return this.IxtadorUpdates != null && this.IxtadorUpdates.Count > 0;
        }

        public virtual bool ShouldSerializeCreated()
        {
            if (_shouldSerializeCreated)
                return true;
            return this.createdField != default(System.DateTime);
        }

        public virtual bool ShouldSerializeLastCheck()
        {
            if (_shouldSerializeLastCheck)
                return true;
            return this.lastCheckField != default(System.DateTime);
        }

        public virtual bool ShouldSerializeLastDisplayed()
        {
            if (_shouldSerializeLastDisplayed)
                return true;
            return this.lastDisplayedField != default(System.DateTime);
        }

        public virtual bool ShouldSerializeComputerName()
        {
            return !string.IsNullOrEmpty(this.ComputerName);
        }

        public virtual bool ShouldSerializeId()
        {
            return !string.IsNullOrEmpty(this.Id);
        }

        public static IxtadorUpdateSettings LoadUpdateSettingsFromDirectory(string directoryPath, string zipPassword)
        {
            if (!System.IO.Directory.Exists(directoryPath))
            {
                return null;
            }

            var packageFiles = System.IO.Directory.GetFiles(directoryPath, "*." + DraveLor.DefaultPacketExtension).ToList();

            if (!packageFiles.Any())
            {
                return null;
            }

            var updateSettings = new IxtadorUpdateSettings()
            {
                Created = DateTime.Now,
                ComputerName = Environment.MachineName,
            };

            using (var stream = new System.IO.MemoryStream())
            {

                foreach (var fileName in packageFiles)
                {
                    using (var zip = ZipFile.Read(fileName))
                    {
                        zip.Encryption = EncryptionAlgorithm.PkzipWeak;
                        zip.Password = zipPassword;
                        var ixtadorUpdate = zip.Entries.FirstOrDefault(x => x.FileName == DefaultPacketInstalXmlName);

                        if (ixtadorUpdate == null)
                            continue;

                        ixtadorUpdate.Extract(stream);
                        stream.Position = 0;
                        updateSettings.IxtadorUpdates.Add(DraveLor.Deserialize(stream));
                        stream.SetLength(0);
                    }
                }
            }


            return updateSettings;
        }

        public DraveLor AvailableInstallPackage(IIxtadorUpdaterDevice updaterDevice, IxtadorPkgInstalls pkgInstalls)
        {
            if (!IxtadorUpdates.Any())
            {
                return null;
            }

            var packageList = IxtadorUpdates.Where(x => x.HasPackageToInstall(updaterDevice, pkgInstalls)).OrderBy(y => y.TimeStamp).ToList();
            if (!packageList.Any())
            {
                return null;
            }

            return packageList[0];
        }
    }
}
