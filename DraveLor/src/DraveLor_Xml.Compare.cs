using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;

namespace PackageInstall {
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class CompareType : EntityBase<CompareType> {
        
        private ComparisonType typeField;
        
        private string valueField;


        [System.Xml.Serialization.XmlAttributeAttribute()]
        public virtual ComparisonType Type {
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
        private bool _shouldSerializeType;
        
        public virtual bool ShouldSerializeType() {
            if (_shouldSerializeType)
                return true;
            return ((this.typeField == ComparisonType.Equal) == false);
        }
        public virtual bool ShouldSerializeValue() {
            return !string.IsNullOrEmpty(this.Value);
        }
    }
}
