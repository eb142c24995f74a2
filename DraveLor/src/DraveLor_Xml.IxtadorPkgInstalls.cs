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
    public partial class IxtadorPkgInstalls : EntityBase<IxtadorPkgInstalls> {
        
        private System.Collections.Generic.List<IxtadorPkgInstallsInstall> installField;

        public IxtadorPkgInstalls() {
            this.installField = new System.Collections.Generic.List<IxtadorPkgInstallsInstall>();
        }

        [System.Xml.Serialization.XmlElementAttribute("Install")]
        public virtual System.Collections.Generic.List<IxtadorPkgInstallsInstall> Install {
            get {
                return this.installField;
            }
            set {
                if ((object.ReferenceEquals(this.installField, value) != true)) {
                    if ((this.installField == null)) {
                        this.installField = value;
                        this.OnPropertyChanged("Install");
                    }
                    else {
                        if ((this.installField.Equals(value) != true)) {
                            this.installField = value;
                            this.OnPropertyChanged("Install");
                        }
                    }
                }
            }
        }
        
        public virtual bool ShouldSerializeInstall() {
            return this.Install != null && this.Install.Count > 0;
        }
    }
}
