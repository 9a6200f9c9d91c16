using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.Globalization;

/// <summary>
/// Maps a key/value configuration file to an in-memory dictionary of sections, each a dictionary of
/// key to string value, and optionally to and from the properties of a typed object.
/// </summary>
public class IniFile
{
    /// <summary>
    /// Section and key lookups are case-insensitive, so "[Main]" and "[MAIN]" share one section; a
    /// later duplicate key overwrites the earlier one.
    /// </summary>
    private readonly IDictionary<string, IDictionary<string, string>> rawDataStructure;

    /// <summary>
    /// Characters matched here are stripped from section and key names on every set, get and write,
    /// so "Output-Format" is stored as "OutputFormat".
    /// </summary>
    private Regex keyNameReplacePattern;
    /// <summary>
    /// Any value starting with Y, T, J or 1 reads as true; everything else, including an empty
    /// string, reads as false.
    /// </summary>
    private readonly Regex booleanTrueValuePattern;
    private string path;

    public string NameOfRootSection { get; set; }

    public string IniFilePath
    {
        // The default path is resolved lazily on first access and then cached, so the file search
        // and probe run at most once per instance unless a path was given.
        get
        {
            if (string.IsNullOrEmpty(path))
            {
                path = GetDefaultPath();
            }

            return path;
        }
    }

    /// <summary>
    /// Base class for typed settings: the constructor loads the file into the derived object's
    /// properties, with simple properties going to the "MAIN" section.
    /// </summary>
    public class ConfigurationObject
    {
        private IniFile _iniFile;

        public ConfigurationObject()
        {
            _iniFile = new IniFile() { NameOfRootSection = "MAIN" };
            // This runs before any derived constructor body, so values set there overwrite what
            // was just loaded from the file.
            _iniFile.Read(this);
        }

        public void Load()
        {
            _iniFile.Read(this);
        }

        public void Save()
        {
            _iniFile.Write(this);
        }

        public override string ToString()
        {
            return _iniFile.ToString(this);
        }
    }

    /// <summary>
    /// A null or empty path leaves the location to be resolved by the default search on first use.
    /// </summary>
    public IniFile(string iniFilenameAndPath = null)
    {
        if(!string.IsNullOrEmpty(iniFilenameAndPath))
        {
            path = iniFilenameAndPath;
        }

        keyNameReplacePattern = new Regex("[^a-zA-Z0-9_]");
        booleanTrueValuePattern = new Regex(@"^[YyTtJj1]");
        rawDataStructure = new Dictionary<string, IDictionary<string, string>>(StringComparer.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// This method acts as a simple "retrieve all" type method in the absence of an actual parse method.
    /// After calling this method, a consumer can then check whether a given value is present with dictionary.ContainsKey("blah") or retrieve all values in a loop.
    /// </summary>
    /// <param name="requestedSectionName">The section name. Required.</param>
    /// <returns>A dictionary containing the key-value pairs in a given section of a configuration file.</returns>
    /// <exception cref="System.IO.IOException">Thrown when there is a problem reading the file.</exception>
    [Obsolete("This method assumes all the values are strings. Please use GetParameter() instead.")]
    public static Dictionary<string, string> ParseSection(string requestedSectionName)
    {
        // Reads the default file directly, without the in-memory data or name cleaning; keys are
        // taken as written, and a duplicate key in the requested section makes Add throw.
        var data = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
        using (StreamReader sr = new StreamReader(GetDefaultPath()))
        {
            var section = string.Empty;
            while (true)
            {
                var rawLine = sr.ReadLine();
                if (rawLine == null)
                {
                    break;
                }

                // ReadLine already strips line endings; this only removes a stray carriage return
                // left by mixed line endings.
                rawLine = rawLine.TrimEnd('\r');

                // Splitting into at most two parts keeps any '=' inside the value, e.g. "a=b=c"
                // gives key "a" and value "b=c".
                var chunks = rawLine.Split(new[] { '=' }, 2);
                var key = chunks[0].Trim();
                if (!string.IsNullOrEmpty(key) && key.Substring(0, 1) == "[")
                {
                    // We are in a new section of the file.
                    section = key.Substring(1, key.Length - 2);
                }
                else if (!string.IsNullOrEmpty(key))
                {
                    // Keys without a value or with an empty value are skipped entirely rather than
                    // stored as empty strings.
                    if (chunks.Length > 1 && !string.IsNullOrEmpty(chunks[1]))
                    {
                        if (string.Compare(section, requestedSectionName, StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            // We are in the correct section and the line has some content.
                            data.Add(key, chunks[1].Trim());
                        }
                    }
                }
            }
        }

        return data;
    }

    public void SetKeyNameReplacePattern(string regex)
    {
        keyNameReplacePattern = new Regex(regex);
    }

    /// <summary>
    /// Loads key/value(pair)s from a text file formatted by Microsoft's IniFile(Create)String function.
    /// Optionally, also sets the configurationObject property's attributes.
    /// </summary>
    /// <param name="configurationObject"></param>
    /// <param name="keepCustomData"></param>
    /// <exception cref="System.IO.IOException">Thrown when there is a problem reading the file.</exception>
    public void Read(object configurationObject = null, bool keepCustomData = false)
    {
        // Clearing first means a missing file leaves the instance empty instead of holding data
        // from an earlier read.
        rawDataStructure.Clear();
        if (!File.Exists(IniFilePath))
        {
            return;
        }

        using (StreamReader sr = new StreamReader(IniFilePath))
        {
            var currentSectionName = string.Empty;
            while (true)
            {
                var rawLine = sr.ReadLine();
                if (rawLine == null)
                {
                    break;
                }

                rawLine = rawLine.TrimEnd('\r');
                var chunks = rawLine.Split(new[] { '=' }, 2);
                var key = chunks[0].Trim();
                // Only lines whose first non-blank character is '#' are comments; a '#' later in a
                // line stays part of the value.
                if (!string.IsNullOrEmpty(key) && key.Substring(0, 1) == "#")
                {
                    // Commented-out section. Ignore this line and keep looking.
                    continue;
                }

                if (!string.IsNullOrEmpty(key) && key.Substring(0, 1) == "[")
                {
                    // We are in a new section of the file.
                    currentSectionName = key.Substring(1, key.Length - 2);
                }
                else if (!string.IsNullOrEmpty(key) && chunks.Length > 1 && !string.IsNullOrEmpty(chunks[1]))
                {
                    // Goes through SetParameter, so section and key names are cleaned here and a
                    // repeated key keeps the last value.
                    SetParameter(currentSectionName, key, chunks[1].Trim());
                }
            }
        }

        if (configurationObject != null)
        {
            // Uses NameOfRootSection for simple properties; if it is null or empty each property
            // falls back to its declaring class name.
            ParseProperties(configurationObject, NameOfRootSection, true);
            if (!keepCustomData)
            {
                // Unless asked to keep it, the raw data is dropped after filling the object, so
                // lookups by GetParameter then find nothing.
                rawDataStructure.Clear();
            }
        }
    }

    /// <summary>
    /// Writes key/value(pair)s to a text file formatted similar to one natively used by Microsoft's IniFile(Create)String function.
    /// If the configurationObject parameter is set, it will attempt to write the properties to file using the underlying key / value data structure.
    /// Optionally, also sets the configurationObject property's attributes.
    /// </summary>
    /// <param name="configurationObject"></param>
    /// <param name="keepCustomData"></param>
    /// <exception cref="System.IO.IOException">Thrown when there is a problem writing the file.</exception>
    public void Write(object configurationObject = null, bool keepCustomData = false)
    {
        if (string.IsNullOrEmpty(IniFilePath))
        {
            throw new InvalidOperationException("Unable to find a location for the .ini file.");
        }

        // Overwrites the whole file as UTF-8 without a byte-order mark, using "\n" line endings
        // regardless of platform.
        using (var sw = new StreamWriter(IniFilePath, false, new UTF8Encoding(false)) { NewLine = "\n" })
        {
            WriteToStream(sw, configurationObject, keepCustomData);
        }
    }

    /// <summary>
    /// Transforms the underlying in-memory data structure that represents key/value(pair)s to a text format similar to one natively used by Microsoft's IniFile(Create)String function.
    /// If the configurationObject parameter is set, it will attempt to update the underlying key / value data structure to reflect the data in the object.
    /// Optionally, also sets the configurationObject property's attributes.
    /// </summary>
    /// <param name="configurationObject"></param>
    /// <param name="keepCustomData"></param>
    /// <returns></returns>
    public string ToString(object configurationObject = null, bool keepCustomData = false)
    {
        // Values are already turned into strings with the invariant culture by ConvertToString.
        using (var sw = new StringWriter(CultureInfo.InvariantCulture) { NewLine = "\n" })
        {
            WriteToStream(sw, configurationObject, keepCustomData);
            return sw.ToString();
        }
    }

    private void WriteToStream(TextWriter sw, object configurationObject, bool keepCustomData)
    {
        // Move Properties to memory
        if (configurationObject != null)
        {
            if (!keepCustomData)
            {
                // Without keepCustomData, keys in the file that have no matching property are
                // dropped on save.
                rawDataStructure.Clear();
            }
            ParseProperties(configurationObject, NameOfRootSection, false);
        }

        if (rawDataStructure == null)
        {
            throw new InvalidOperationException("No configuration data exists in memory.");
        }

        var newline = string.Empty;
        foreach(var section in rawDataStructure)
        {
            sw.WriteLine(newline + "[" + section.Key + "]");
            // The first section header has no blank line before it, while each later one is
            // preceded by an empty line.
            newline = sw.NewLine; //Prefix all remaining sections with a line break.

            foreach(var key in rawDataStructure[section.Key])
            {
                // Key names are cleaned again when written, so a key stored under a different
                // pattern is still written in the current one.
                var cleanKeyName = keyNameReplacePattern.Replace(key.Key, string.Empty);
                sw.WriteLine(cleanKeyName + " = " + ConvertToString(key.Value));
            }
        }
    }

    /// <summary>
    /// Get a dictionary of strings from the .ini file.
    /// </summary>
    /// <typeparam name="T">Only <see cref="System.String">string</see>,  <see cref="Int32">int</see>, <see cref="UInt32">uint</see>, <see cref="Int64">long</see>, <see cref="UInt64">ulong</see>,  <see cref="Single">float</see>,  <see cref="Double">double</see>,  <see cref="Boolean">bool</see>, <see cref="Enum">enum</see>, <see cref="DateTime">DateTime</see>, <see cref="IEnumerable">IEnumerable</see> and  types that have a <see cref="TypeConverter">TypeConverter</see> in the .NET Framework are supported.</typeparam>
    /// <param name="sectionName">The section name. e.g. [Section Name]</param>
    /// <returns>Returns a new dictionary of type T containing all parameters in the given section.</returns>
    [Obsolete("This method assumes all the values are the same data type. Please use GetParameter() instead.")]
    public IDictionary<string, T> GetParameters<T>(string sectionName)
    {
        // Every value goes through GetParameter with failIfMissing set, so a value that cannot be
        // converted falls back to default(T).
        Dictionary<string, T> returnValue = new Dictionary<string, T>();
        if (rawDataStructure.ContainsKey(sectionName))
        {
            foreach (var key in rawDataStructure[sectionName])
            {
                returnValue.Add(key.Key, GetParameter<T>(sectionName, key.Key, default(T), true));
            }
        }
        return returnValue;
    }

    /// <summary>
    /// Returns the value of the specified key name in the specified section or the defaultValue if missing.
    /// </summary>
    /// <typeparam name="T">Only <see cref="System.String">string</see>,  <see cref="Int32">int</see>, <see cref="UInt32">uint</see>, <see cref="Int64">long</see>, <see cref="UInt64">ulong</see>,  <see cref="Single">float</see>,  <see cref="Double">double</see>,  <see cref="Boolean">bool</see>, <see cref="Enum">enum</see>, <see cref="DateTime">DateTime</see> and  types that have a <see cref="TypeConverter">TypeConverter</see> in the .NET Framework are supported.</typeparam>
    /// <param name="sectionName">The section name. Required.</param>
    /// <param name="keyName">The key name. e.g. keyName = value</param>
    /// <param name="defaultValue">The default value to be returned when no value is returned.</param>
    /// <param name="failIfMissing">Fail with an InvalidOperationException if the section or key value is missing.</param>
    /// <returns>Returns a value of type T from the configuration file. When a value is not found, returns the supplied default value.</returns>
    /// <exception cref="System.IO.IOException">Thrown when there is a problem reading the file.</exception>
    public T GetParameter<T>(string sectionName, string keyName, T defaultValue, bool failIfMissing)
    {
        if(failIfMissing)
        {
            // In strict mode an empty store counts as a missing or unreadable file, even when the
            // file exists but holds only comments.
            if(rawDataStructure == null || rawDataStructure.Count == 0)
            {
                throw new InvalidOperationException("Configuration file \"" + IniFilePath + "\" is missing or unreadable.");
            }
        }
                    
        // Names are cleaned the same way as when stored, so a caller may pass "Output-Format" and
        // still find "OutputFormat".
        var cleanSectionName = keyNameReplacePattern.Replace(sectionName, string.Empty);
        var cleanKeyName = keyNameReplacePattern.Replace(keyName, string.Empty);

        if (failIfMissing && !rawDataStructure.ContainsKey(cleanSectionName))
        {
            throw new InvalidOperationException("Missing section [" + cleanSectionName + "] in configuration file \"" + IniFilePath + "\".");
        }
 
        if (failIfMissing && !rawDataStructure[cleanSectionName].ContainsKey(cleanKeyName))
        {
            throw new InvalidOperationException("Missing " + typeof(T).Name.ToLowerInvariant() + " value \"" + cleanKeyName + "\" in section [" + cleanSectionName + "] of configuration file \"" + IniFilePath + "\".");
        }

        try
        {
            if (rawDataStructure.ContainsKey(cleanSectionName) && rawDataStructure[cleanSectionName].ContainsKey(cleanKeyName))
            {
                var stringValue = ConvertToString(rawDataStructure[cleanSectionName][cleanKeyName]);

                // Booleans use the prefix rule, not bool.Parse, so "Yes", "true", "J" and "1" all
                // count as true.
                if (typeof(T) == typeof (bool) || typeof (T).BaseType == typeof (bool))
                {
                    return (T)(object)booleanTrueValuePattern.IsMatch(stringValue);
                }

                if (typeof (T) == typeof(Enum) || typeof (T).BaseType == typeof (Enum))
                {
                    // Enum names are matched ignoring case; numeric strings are also accepted by
                    // Enum.Parse.
                    return (T) Enum.Parse(typeof (T), stringValue, true);
                }

                TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
                if (converter != null)
                {
                    // Parsed with the invariant culture, as values are written and properties read.
                    return (T)converter.ConvertFromInvariantString(stringValue);
                }
            }
        }
        catch (InvalidCastException)
        {
            return defaultValue;
        }
        catch (ArgumentException)
        {
            return defaultValue;
        }
        catch (FormatException)
        {
            return defaultValue;
        }

        return defaultValue;
    }

    /// <summary>
    /// Set/update settings that are then stored in memory. Values are converted using the invariant culture, so the file reads the same in every locale.
    /// </summary>
    /// <typeparam name="T">Only <see cref="System.String">string</see>,  <see cref="Int32">int</see>, <see cref="UInt32">uint</see>, <see cref="Int64">long</see>, <see cref="UInt64">ulong</see>,  <see cref="Single">float</see>,  <see cref="Double">double</see>,  <see cref="Boolean">bool</see>, <see cref="Enum">enum</see>, and  <see cref="DateTime">DateTime</see> types are supported.</typeparam>
    /// <param name="sectionName">The section name. Required.</param>
    /// <param name="keyName">The key name. Required.</param>
    /// <param name="value">The value to be converted using ToString(). Required.</param>
    /// <param name="formatString">A custom format string, e.g. @"yyyy-MM-dd HH:mm:ss". Cannot be applied to booleans.</param>
    public void SetParameter<T>(string sectionName, string keyName, T value, string formatString = null)
    {
        var cleanSectionName = keyNameReplacePattern.Replace(sectionName, string.Empty);
        var cleanKeyName = keyNameReplacePattern.Replace(keyName, string.Empty);

        if (!rawDataStructure.ContainsKey(cleanSectionName))
        {
            // Sections are created on demand, with the same case-insensitive key comparison as the
            // outer dictionary.
            rawDataStructure.Add(cleanSectionName, new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase));
        }

        if (!rawDataStructure[cleanSectionName].ContainsKey(cleanKeyName))
        {
            rawDataStructure[cleanSectionName].Add(cleanKeyName, ConvertToString(value, formatString));
            return;
        }

        rawDataStructure[cleanSectionName][cleanKeyName] = ConvertToString(value, formatString);
    }

    /// <summary>
    /// Returns a list of sections that are themselves represented as a Dictionary&lt;string, Dictionary&lt;string, string>> also known as a Key-Value Pair of Dictionaries.
    /// </summary>
    /// <returns>A list of strings containing the names of the sections that are parsed in memory.</returns>
    public IList<string> GetSections()
    {
        // Can just call rawDataStructure.Keys, but that would expose consumers to .NET implementation details rather than abstracting this.
        var sectionList = new List<string>();

        foreach (var section in rawDataStructure)
        {
            sectionList.Add(section.Key);
        }
        
        return sectionList;
    }

    /// <summary>
    /// This method converts a strongly-typed object's properties to key value pairs that are stored in-memory.
    /// Properties of a sub-class are stored in a section named after the property that holds the sub-class.
    /// When the in-memory data is written to file, the strings are then written to disk.
    /// </summary>
    /// <param name="configurationObject">An instance of a strongly-typed class. Required.</param>
    /// <param name="actualSectionName">The section name used for the simple properties of the configuration instance. Required.</param>
    /// <param name="isReading">True to set the properties from the in-memory data; false to store the properties in memory.</param>
    private void ParseProperties(object configurationObject, string actualSectionName, bool isReading)
    {
        // Properties marked Hidden are skipped entirely; a public property of the root object with
        // readable and writable properties of its own becomes its own section.
        foreach (var property in configurationObject.GetType().GetProperties().Where(p => p.GetCustomAttribute(typeof(Hidden)) == null))
        {
            // A string property has Length, but it is read-only, so it fails this filter and
            // strings stay simple keys; any type with a read-write public property, other than a
            // list, is treated as a sub-section.
            var subProperties = property.PropertyType.GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetCustomAttribute(typeof(Hidden)) == null);

            if (subProperties.Any() && !typeof(IList).IsAssignableFrom(property.PropertyType))
            {
                var subSectionName = keyNameReplacePattern.Replace(property.Name, string.Empty);
                //Loop through only the outermost properties of this parent object.
                foreach (var subProperty in subProperties)
                {
                    var subPropertyKeyName = keyNameReplacePattern.Replace(subProperty.Name, string.Empty);
                    // The sub-object must already exist, because reading sets values on it and
                    // never creates it.
                    var propertyObject = property.GetValue(configurationObject);
                    if (propertyObject == null)
                    {
                        throw new InvalidOperationException("Uninitialized properties cannot be populated with values. Please add \"" + property.Name + " { get; set; } = new " + property.Name + "();\" to the " + actualSectionName + " configuration class.");
                    }
                    ParseProperty(propertyObject, subProperty, subPropertyKeyName, subSectionName, isReading);
                }
            }
            else
            {
                var simpleKeyName = keyNameReplacePattern.Replace(property.Name, string.Empty);
                ParseProperty(configurationObject, property, simpleKeyName, actualSectionName, isReading);
            }
        }
    }

    /// <summary>
    /// This method converts a single property of a strongly-typed object to a key value pair that is stored in-memory, or sets it from the in-memory data.
    /// When the in-memory data is written to file, the strings are then written to disk.
    /// </summary>
    /// <param name="configurationObject">An instance of a strongly-typed class. Required.</param>
    /// <param name="actualSectionName">The section name the property belongs to. If empty, the name of the class declaring the property is used.</param>
    /// <param name="property">The property being worked on in this iteration. Required.</param>
    /// <param name="actualKeyName"></param>
    /// <param name="isReading">True to set the property from the in-memory data; false to store the property in memory.</param>
    private void ParseProperty(object configurationObject, PropertyInfo property, string actualKeyName, string actualSectionName, bool isReading)
    {
        // The section names are based on the property name when using recursion. This is a root level class.
        if (string.IsNullOrEmpty(actualSectionName))
        {
            // Only used when no section name is given, so an unnamed root section falls back to
            // the name of the declaring class.
            actualSectionName = property.ReflectedType.Name;
        }

        // Reading values from the configuration file into the object's properties
        if (isReading)
        {
            
            var converter = TypeDescriptor.GetConverter(property.PropertyType);
            // A property without a matching stored key keeps its current value, which acts as its
            // default; a read-only property is saved but never set.
            if (converter != null && property.CanWrite && rawDataStructure.ContainsKey(actualSectionName) && rawDataStructure[actualSectionName].ContainsKey(actualKeyName))
            {
                var valueReadFromFile = ConvertToString(rawDataStructure[actualSectionName][actualKeyName]);
                ConvertFromString(property, configurationObject, converter, valueReadFromFile);
            }
        }
        else // Writing the object's properties to in-memory storage, or a file if Write() was called.
        {
            var valueObject = property.GetValue(configurationObject);

            // Null values are not stored, so a null property leaves no key and stays unchanged on
            // the next load.
            if (valueObject != null)
            {
                var formatStringAttribute = property.CustomAttributes.FirstOrDefault(att => att.AttributeType == typeof(FormatString));
                string formatString = null;
                if (formatStringAttribute != null)
                {
                    // The first constructor argument of FormatString is read from the attribute's
                    // metadata, since the attribute itself keeps no property.
                    formatString = formatStringAttribute.ConstructorArguments[0].Value.ToString();
                }

                SetParameter(actualSectionName, actualKeyName, valueObject, formatString);  
            }
        }   
    }

    private string ConvertToString(object value, string formatString = null)
    {
        if (value == null)
        {
            return null;
        }

        if (value is bool boolValue)
        {
            // Booleans are written as "Yes"/"No", which the reader's Y/T/J/1 prefix rule turns
            // back into true and false.
            return boolValue ? "Yes" : "No";
        }

        if (value is DateTime dateTimeValue)
        {
            if (!string.IsNullOrEmpty(formatString))
            {
                return dateTimeValue.ToString(formatString, CultureInfo.InvariantCulture);
            }

            // Dates without a time write only the date, and times with whole minutes drop the
            // seconds, e.g. 2000-01-02 03:04:00 becomes "2000-01-02 03:04".
            if (dateTimeValue.TimeOfDay.Ticks == 0)
            {
                return dateTimeValue.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            
            if(dateTimeValue.TimeOfDay.Seconds == 0 && dateTimeValue.TimeOfDay.Milliseconds == 0)
            {
                return dateTimeValue.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
            }

            return dateTimeValue.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        if (value is float floatValue)
        {
            return string.IsNullOrEmpty(formatString) ? floatValue.ToString(CultureInfo.InvariantCulture) : floatValue.ToString(formatString, CultureInfo.InvariantCulture);
        }

        if (value is double doubleValue)
        {
            return string.IsNullOrEmpty(formatString) ? doubleValue.ToString(CultureInfo.InvariantCulture) : doubleValue.ToString(formatString, CultureInfo.InvariantCulture);
        }

        if (value is long longValue)
        {
            return string.IsNullOrEmpty(formatString) ? longValue.ToString(CultureInfo.InvariantCulture) : longValue.ToString(formatString, CultureInfo.InvariantCulture);
        }

        if (value is IList list)
        {
            // List items are written on one line, separated by commas, each as its type converter
            // writes it.
            return string.Join(", ", list.Cast<object>().Select(item => TypeDescriptor.GetConverter(item).ConvertToInvariantString(item)));
        }

        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    private void ConvertFromString(PropertyInfo property, object configurationObject, TypeConverter converter, string valueAsString)
    {
        try
        {
            if (property.PropertyType == typeof(bool)) // Return true for any value beginning with Y, T, J, or 1; defaults to false.
            {
                property.SetValue(configurationObject, booleanTrueValuePattern.IsMatch(valueAsString));
            }
            else if (property.PropertyType == typeof(Enum) || property.PropertyType.BaseType == typeof(Enum)) 
            {
                property.SetValue(configurationObject, Enum.Parse(property.PropertyType, valueAsString, true));
            }
            else if (typeof(IList).IsAssignableFrom(property.PropertyType))
            {
                // The comma-separated items are converted one by one into a new list or array.
                var itemType = property.PropertyType.IsArray ? property.PropertyType.GetElementType() : property.PropertyType.GetGenericArguments()[0];
                var itemConverter = TypeDescriptor.GetConverter(itemType);
                var items = valueAsString.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(item => itemConverter.ConvertFromInvariantString(item.Trim())).ToArray();
                var typedItems = Array.CreateInstance(itemType, items.Length);
                Array.Copy(items, typedItems, items.Length);
                property.SetValue(configurationObject, property.PropertyType.IsArray ? typedItems : Activator.CreateInstance(property.PropertyType, typedItems));
            }
            else
            {
                // Values are parsed with the invariant culture, e.g. "1.5" becomes 1.5 whatever
                // the user's locale.
                property.SetValue(configurationObject, converter.ConvertFromInvariantString(valueAsString));
            }
        }
        catch (Exception)
        {
            // A value that cannot be converted leaves the property at its current value.
        }
    }

    private static string GetDefaultPath()
    {
        string defaultPath = null;
        // The file name follows the entry assembly, e.g. "Tool.exe" gives "Tool.ini".
        string iniFilename = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly()?.Location) + ".ini";
        var pathsToSearch = new List<string>();

        // Search in the program directory.
        pathsToSearch.Add(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location), iniFilename));

        // Search in the roaming Application Data folder of the current user.
        pathsToSearch.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), iniFilename));

        // Search in the local Application Data folder of the current user.
        pathsToSearch.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), iniFilename));

        // Search in the Application Data folder shared by all users.
        pathsToSearch.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), iniFilename));

        // Search in the temp folder.
        pathsToSearch.Add(Path.Combine(Path.GetTempPath(), iniFilename));

        // Look for an existing instance.
        foreach (var path in pathsToSearch)
        {
            // The first existing file in this order wins, so a copy beside the program takes
            // priority over one in the user's folders.
            if (File.Exists(path))
            {
                defaultPath = path;
                break;
            }
        }

        // Ok, not found. Let's use the first writable path by creating an empty file.
        if (string.IsNullOrEmpty(defaultPath))
        {
            // Note: Keep this on a separate foreach loop to try identifying the existing instance first.
            foreach (var path in pathsToSearch)
            {
                try
                {
                    // Creating and then deleting a file tests whether the folder is writable
                    // without leaving a file behind.
                    File.Create(path).Close();
                    File.Delete(path);
                    defaultPath = path;
                    break;
                }
                catch (Exception)
                {
                    // If that fails, try the next path.
                }
            }
        }

        // Null when no folder could be written to, which makes Write throw.
        return defaultPath;
    }

}
