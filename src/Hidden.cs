/*
 * Empty marker attribute; IniFile skips properties that carry it.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
public class Hidden : Attribute { }
