using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;

namespace PackageInstall {
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class IxtadorPkgInstallsInstall : EntityBase<IxtadorPkgInstallsInstall> {
        
        private int retryField;

        private string installNameField;

        private System.DateTime installDateField;
        
        private string valueField;


        [System.Xml.Serialization.XmlAttributeAttribute()]
        public virtual int Retry {
            get {
                return this.retryField;
            }
            set {
                if ((this.retryField.Equals(value) != true)) {
                    this.retryField = value;
                    this.OnPropertyChanged("Retry");
                }
                this._shouldSerializeRetry=true;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public virtual string InstallName {
            get {
                return this.installNameField;
            }
            set {
                if ((object.ReferenceEquals(this.installNameField, value) != true)) {
                    if ((this.installNameField == null)) {
                        this.installNameField = value;
                        this.OnPropertyChanged("InstallName");
                    }
                    else {
                        if ((this.installNameField.Equals(value) != true)) {
                            this.installNameField = value;
                            this.OnPropertyChanged("InstallName");
                        }
                    }
                }
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public virtual System.DateTime InstallDate {
            get {
                return this.installDateField;
            }
            set {
                if ((this.installDateField.Equals(value) != true)) {
                    this.installDateField = value;
                    this.OnPropertyChanged("InstallDate");
                }
                this._shouldSerializeInstallDate=true;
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
        private bool _shouldSerializeRetry;
        
        private bool _shouldSerializeInstallDate;
        
        public virtual bool ShouldSerializeRetry() {
            if (_shouldSerializeRetry)
                return true;
            return (this.retryField != 0);
        }
        public virtual bool ShouldSerializeInstallDate() {
            if (_shouldSerializeInstallDate)
                return true;
            return (this.installDateField != default(System.DateTime));
        }
        public virtual bool ShouldSerializeInstallName() {
            return !string.IsNullOrEmpty(this.InstallName);
        }
        public virtual bool ShouldSerializeValue() {
            return !string.IsNullOrEmpty(this.Value);
        }
    }
}
