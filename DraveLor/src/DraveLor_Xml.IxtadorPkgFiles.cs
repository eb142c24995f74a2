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
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class IxtadorPkgFiles : EntityBase<IxtadorPkgFiles> {
        
        private System.Collections.Generic.List<IxtadorPkgFilesFile> fileField;

        public IxtadorPkgFiles() {
            this.fileField = new System.Collections.Generic.List<IxtadorPkgFilesFile>();
        }

        [System.Xml.Serialization.XmlElementAttribute("File")]
        public virtual System.Collections.Generic.List<IxtadorPkgFilesFile> File {
            get {
                return this.fileField;
            }
            set {
                if ((object.ReferenceEquals(this.fileField, value) != true)) {
                    if ((this.fileField == null)) {
                        this.fileField = value;
                        this.OnPropertyChanged("File");
                    }
                    else {
                        if ((this.fileField.Equals(value) != true)) {
                            this.fileField = value;
                            this.OnPropertyChanged("File");
                        }
                    }
                }
            }
        }
        
        public virtual bool ShouldSerializeFile() {
            return this.File != null && this.File.Count > 0;
        }
    }
}
