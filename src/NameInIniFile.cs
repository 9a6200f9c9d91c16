using System;

/// <summary>
/// Takes a name but stores nothing, so no shown code can read it back.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
public class NameInIniFile : Attribute
{
    public NameInIniFile(string name) { }
}
