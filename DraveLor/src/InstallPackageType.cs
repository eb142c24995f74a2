using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;

namespace PackageInstall {
    [System.Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class InstallPackageType : EntityBase<InstallPackageType> {
        
        private InstallPackageTypeInstallPackage installPackageField;
        
        private System.Collections.Generic.List<CanInstallTypeVersionReq> canInstallField;

        public InstallPackageType() {
            this.canInstallField = new System.Collections.Generic.List<CanInstallTypeVersionReq>();
            this.installPackageField = new InstallPackageTypeInstallPackage();
        }

        public virtual InstallPackageTypeInstallPackage InstallPackage {
            get {
                return this.installPackageField;
            }
            set {
                if ((object.ReferenceEquals(this.installPackageField, value) != true)) {
                    if ((this.installPackageField == null)) {
                        this.installPackageField = value;
                        this.OnPropertyChanged("InstallPackage");
                    }
                    else {
                        if ((this.installPackageField.Equals(value) != true)) {
                            this.installPackageField = value;
                            this.OnPropertyChanged("InstallPackage");
                        }
                    }
                }
            }
        }
        

        [System.Xml.Serialization.XmlArrayItemAttribute("VersionReq", IsNullable=false)]
        public virtual System.Collections.Generic.List<CanInstallTypeVersionReq> CanInstall {
            get {
                return this.canInstallField;
            }
            set {
                if ((object.ReferenceEquals(this.canInstallField, value) != true)) {
                    if ((this.canInstallField == null)) {
                        this.canInstallField = value;
                        this.OnPropertyChanged("CanInstall");
                    }
                    else {
                        if ((this.canInstallField.Equals(value) != true)) {
                            this.canInstallField = value;
                            this.OnPropertyChanged("CanInstall");
                        }
                    }
                }
            }
        }
        
        public virtual bool ShouldSerializeCanInstall() {
            return this.CanInstall != null && this.CanInstall.Count > 0;
        }
        public virtual bool ShouldSerializeInstallPackage() {
            return installPackageField != null;
        }
    }
}
