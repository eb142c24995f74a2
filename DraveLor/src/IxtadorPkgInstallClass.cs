using System;

namespace PackageInstall
{
    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    public enum ComparisonType
    {
        Equal,
        LessThan,
        LessThanEqual,
        GreaterThan,
        GreaterThanEqual,
        NotEqual,
        Has,
        HasNot
    }

    [Serializable()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    public enum InstallType
    {
        Os,
        Eboot,
        Firmware,
        AudDsp,
        ImpDsp,
        Mcu,
        Install
    }
}
