/*
 * Attribute taking a format string, readable only through its constructor argument.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
public class FormatString : Attribute
{
    public FormatString(string formatString) { }
}
