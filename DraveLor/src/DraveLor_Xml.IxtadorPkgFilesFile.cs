using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;

namespace PackageInstall {
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class IxtadorPkgFilesFile : EntityBase<IxtadorPkgFilesFile> {
        
        private string pathField;
        
        private string valueField;


        [System.Xml.Serialization.XmlAttributeAttribute()]
        public virtual string Path {
            get {
                return this.pathField;
            }
            set {
                if ((object.ReferenceEquals(this.pathField, value) != true)) {
                    if ((this.pathField == null)) {
                        this.pathField = value;
                        this.OnPropertyChanged("Path");
                    }
                    else {
                        if ((this.pathField.Equals(value) != true)) {
                            this.pathField = value;
                            this.OnPropertyChanged("Path");
                        }
                    }
                }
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
        public virtual bool ShouldSerializePath() {
            return !string.IsNullOrEmpty(this.Path);
        }
        public virtual bool ShouldSerializeValue() {
            return !string.IsNullOrEmpty(this.Value);
        }
    }
}
