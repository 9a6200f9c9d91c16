using System;

/// <summary>
/// Takes a name for the .ini file but stores nothing, so IniFile keeps using the property's own name.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
public class NameInIniFile : Attribute
{
    public NameInIniFile(string name) { }
}
