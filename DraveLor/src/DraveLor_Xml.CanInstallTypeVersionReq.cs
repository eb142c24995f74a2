using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;

namespace PackageInstall {
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class CanInstallTypeVersionReq : EntityBase<CanInstallTypeVersionReq> {
        
        private System.Collections.Generic.List<CompareType> compareField;
        
        private InstallType typeField;

        public CanInstallTypeVersionReq() {
            this.compareField = new System.Collections.Generic.List<CompareType>();
        }

        [System.Xml.Serialization.XmlElementAttribute("Compare")]
        public virtual System.Collections.Generic.List<CompareType> Compare {
            get {
                return this.compareField;
            }
            set {
                if ((object.ReferenceEquals(this.compareField, value) != true)) {
                    if ((this.compareField == null)) {
                        this.compareField = value;
                        this.OnPropertyChanged("Compare");
                    }
                    else {
                        if ((this.compareField.Equals(value) != true)) {
                            this.compareField = value;
                            this.OnPropertyChanged("Compare");
                        }
                    }
                }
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
        private bool _shouldSerializeType;

        public virtual bool ShouldSerializeCompare() {
            return this.Compare != null && this.Compare.Count > 0;
        }
        public virtual bool ShouldSerializeType() {
            if (_shouldSerializeType)
                return true;
            return ((this.typeField == InstallType.Os) == false);
        }
    }
}
