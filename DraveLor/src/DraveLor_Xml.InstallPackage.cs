using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;

namespace PackageInstall {
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class InstallPackageTypeInstallPackage : EntityBase<InstallPackageTypeInstallPackage> {
        
        private long pkgCrcField;

        private InstallType typeField;
        
        private string idField;
        
        private bool recordInstallField;
        
        private string valueField;


        [System.Xml.Serialization.XmlAttributeAttribute()]
        public virtual long PkgCrc {
            get {
                return this.pkgCrcField;
            }
            set {
                if ((this.pkgCrcField.Equals(value) != true)) {
                    this.pkgCrcField = value;
                    this.OnPropertyChanged("PkgCrc");
                }
                this._shouldSerializePkgCrc=true;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public virtual InstallType Type {
            get {
                return this.typeField;
            }
            set {
                if ((this.typeField.Equals(value) != true)) {
                    this.typeField = value;
                    this.OnPropertyChanged("Type");
                }
                this._shouldSerializeType=true;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public virtual string Id {
            get {
                return this.idField;
            }
            set {
                if ((object.ReferenceEquals(this.idField, value) != true)) {
                    if ((this.idField == null)) {
                        this.idField = value;
                        this.OnPropertyChanged("Id");
                    }
                    else {
                        if ((this.idField.Equals(value) != true)) {
                            this.idField = value;
                            this.OnPropertyChanged("Id");
                        }
                    }
                }
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public virtual bool RecordInstall {
            get {
                return this.recordInstallField;
            }
            set {
                if ((this.recordInstallField.Equals(value) != true)) {
                    this.recordInstallField = value;
                    this.OnPropertyChanged("RecordInstall");
                }
                this._shouldSerializeRecordInstall=true;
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
        private bool _shouldSerializePkgCrc;
        
        private bool _shouldSerializeType;
        
        private bool _shouldSerializeRecordInstall;
        
        public virtual bool ShouldSerializePkgCrc() {
            if (_shouldSerializePkgCrc)
                return true;
            return this.pkgCrcField != 0L;
        }
        public virtual bool ShouldSerializeRecordInstall() {
            if (_shouldSerializeRecordInstall)
                return true;
            return this.recordInstallField;
        }
        public virtual bool ShouldSerializeType() {
            if (_shouldSerializeType)
                return true;
            return ((this.typeField == InstallType.Os) == false);
        }
        public virtual bool ShouldSerializeId() {
            return !string.IsNullOrEmpty(this.Id);
        }
        public virtual bool ShouldSerializeValue() {
            return !string.IsNullOrEmpty(this.Value);
        }
    }
}
