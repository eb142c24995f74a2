using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;

namespace PackageInstall {
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DraveLorInstaller : EntityBase<DraveLorInstaller> {
        
        private long installerCrcField;
        
        private string valueField;


        [System.Xml.Serialization.XmlAttributeAttribute()]
        public virtual long InstallerCrc {
            get {
                return this.installerCrcField;
            }
            set {
                if ((this.installerCrcField.Equals(value) != true)) {
                    this.installerCrcField = value;
                    this.OnPropertyChanged("InstallerCrc");
                }
                this._shouldSerializeInstallerCrc=true;
            }
        }

        [System.Xml.Serialization.XmlTextAttribute()]
        public virtual string Value {
            get {
                return this.valueField;
            }
            set {
                if ((object.ReferenceEquals(this.valueField, value) != true)) {
                    if ((this.valueField == null)) {
                        this.valueField = value;
                        this.OnPropertyChanged("Value");
                    }
                    else {
                        if ((this.valueField.Equals(value) != true)) {
                            this.valueField = value;
                            this.OnPropertyChanged("Value");
                        }
                    }
                }
            }
        }
        private bool _shouldSerializeInstallerCrc;
        
        public virtual bool ShouldSerializeInstallerCrc() {
            if (_shouldSerializeInstallerCrc)
                return true;
            return this.installerCrcField != 0L;
        }
        public virtual bool ShouldSerializeValue() {
            return !string.IsNullOrEmpty(this.Value);
        }
    }
}
