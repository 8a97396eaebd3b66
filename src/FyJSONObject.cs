/*
 * Represents JSON as a tree of FyJSONObject nodes. Each node is tagged by JSONType and holds the
 * value property matching that tag, and Parent links a child to the array or object that added it.
 * Deserialize passes text to a recursive Deserializer, which classifies the text by its first and
 * last characters, splits objects and arrays at top-level separators while tracking nesting and
 * strings on a stack, and parses each piece again. Serialize walks the tree with a Serializer that
 * appends into one shared StringBuilder and uses Parent to choose indentation. Implicit
 * conversions let ints, floats, bools and strings stand in for nodes, both as keys and as values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public sealed class FyJSONObject : IEnumerable
{
    #region PRIVATE_CLASSES_AND_ENUMS

    public enum JSONType
    {
        Null,
        Boolean,
        Float,
        Integer,
        String,
        Array,
        Object
    }

    //A class that can parse a string into a JSONObject with recursion
    private class Deserializer
    {
        /// <summary>
        /// Token kinds the two parsers react to; every other character maps to None and simply
        /// becomes part of a child's text.
        /// </summary>
        private enum Token
        {
            None,
            BeginObject,
            EndObject,
            BeginArray,
            EndArray,
            NameSeparator,
            ValueSeparator,
            String
        }

        static private Token GetToken(char cCharacter)
        {
            switch (cCharacter)
            {
                case '{': return Token.BeginObject;
                case '}': return Token.EndObject;
                case '[': return Token.BeginArray;
                case ']': return Token.EndArray;
                case ':': return Token.NameSeparator;
                case ',': return Token.ValueSeparator;
                case '\"': return Token.String;
                default: return Token.None;
            }
        }
        static private bool CheckCharacter(char nCharacter, Token nToken) { return GetToken(nCharacter) == nToken; }
        /// <summary>
        /// Length &gt; 1 stops a lone quote, brace or bracket from counting as both ends; two
        /// quotes give an empty string and "{}" gives an empty object.
        /// </summary>
        static private bool isString(string sData) { return sData.Length > 1 && CheckCharacter(sData[0], Token.String) && CheckCharacter(sData[sData.Length - 1], Token.String); }
        static private bool isObject(string sData) { return sData.Length > 1 && CheckCharacter(sData[0], Token.BeginObject) && CheckCharacter(sData[sData.Length - 1], Token.EndObject); }
        static private bool isArray(string sData) { return sData.Length > 1 && CheckCharacter(sData[0], Token.BeginArray) && CheckCharacter(sData[sData.Length - 1], Token.EndArray); }
        /// <summary>
        /// Tries string, object and array by their first and last characters, then int, float and
        /// bool; anything else becomes a Null value. Quoted text is unescaped.
        /// </summary>
        public FyJSONObject Execute(string sData)
        {
            sData = sData.Trim();

            if (isString(sData)) { return (FyJSONObject)Regex.Unescape(sData.Substring(1, sData.Length - 2)); }
            if (isObject(sData)) { return ParseObject(sData); }
            if (isArray(sData)) { return ParseArray(sData); }

            // Integer is tried before float, so "3" becomes an Integer, while "3.0" fails the
            // integer parse and becomes a Float; serialized floats keep their type this way.
            // Invariant culture keeps '.' as the decimal separator.
            int iValue; if (int.TryParse(sData, NumberStyles.Integer, CultureInfo.InvariantCulture, out iValue)) { return (FyJSONObject)iValue; }
            float fValue; if (float.TryParse(sData, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue)) { return (FyJSONObject)fValue; }
            // bool.TryParse accepts true and false in any letter case; text matching nothing,
            // including the literal null, falls through to a Null node.
            bool bValue; if (bool.TryParse(sData, out bValue)) { return (FyJSONObject)bValue; }

            return FyJSONObject.CreateNull();
        }
        /// <summary>
        /// Parses the text strictly between the delimiter at iCaretPrevious and the delimiter at
        /// iCaretPrevious + iCaretDifference; whitespace around it is trimmed by Execute.
        /// </summary>
        private FyJSONObject ParseChild(string sData, int iCaretPrevious, int iCaretDifference)
        {
            return Execute(sData.Substring(iCaretPrevious + 1, iCaretDifference - 1));
        }
        /// <summary>
        /// Scans once, cutting at colons, commas and the closing brace only while the stack holds
        /// just the outer brace, so nested values and string contents stay whole. A colon cut
        /// becomes the pending key; a comma or closing-brace cut becomes its value. In {"a":1}, the
        /// colon at 4 after the brace at 0 yields Substring(1, 3), the quoted key a. The brace at 6
        /// then yields Substring(5, 1) = "1", which is added as a:1.
        /// </summary>
        private FyJSONObject ParseObject(string sData)
        {
            FyJSONObject jsonObject = FyJSONObject.CreateObject();

            int iCaret = 0;
            int iCaretPrevious = 0;

            Stack<char> tokenStateStack = new Stack<char>();
            bool bEscaped = false;
            // keyToken holds the latest key until the next top-level colon replaces it; pairs
            // whose key is empty are dropped.
            FyJSONObject keyToken = (FyJSONObject)string.Empty; //Not ideal but non-nullable

            foreach (char nCharacter in sData)
            {
                Token nToken = GetToken(nCharacter);
                // Inside a string only an unescaped quote is a token; a backslash escapes the next character.
                bool bInString = tokenStateStack.Count > 0 && GetToken(tokenStateStack.Peek()) == Token.String;
                if (bInString && (bEscaped || nToken != Token.String)) { nToken = Token.None; }
                // Set after the token check so it affects only the next character. For the
                // characters a \ \ " the second backslash is itself escaped and clears the flag,
                // so the quote closes the string.
                bEscaped = bInString && !bEscaped && nCharacter == '\\';
                // Distance back to the last cut; a difference of 1 means nothing lies between the
                // two delimiters, which is how "{}" and a trailing comma before } add no entry.
                int iCaretDifference = iCaret - iCaretPrevious;

                switch (nToken)
                {
                    case Token.BeginObject:
                        tokenStateStack.Push(nCharacter);
                        break;

                    case Token.EndObject:
                        // Count 1 means this is the outer closing brace; the final pair is added
                        // here because no comma follows it.
                        if (tokenStateStack.Count == 1 && iCaretDifference > 1)
                        {
                            FyJSONObject valueToken = ParseChild(sData, iCaretPrevious, iCaretDifference);
                            string sKey = keyToken.StringValue;
                            // Dictionary.Add throws on a repeated key, so input with duplicate
                            // keys fails here instead of overwriting.
                            if (!string.IsNullOrEmpty(sKey) && valueToken != null) { jsonObject.Add(sKey, valueToken); }

                            iCaretPrevious = iCaret;
                        }
                        tokenStateStack.Pop();
                        break;

                    case Token.BeginArray:
                        tokenStateStack.Push(nCharacter);
                        break;

                    // Arrays only change depth here; their contents stay inside the value text
                    // that is cut out whole.
                    case Token.EndArray:
                        tokenStateStack.Pop();
                        break;

                    case Token.NameSeparator:
                        if (tokenStateStack.Count == 1 && iCaretDifference > 1)
                        {
                            keyToken = ParseChild(sData, iCaretPrevious, iCaretDifference);
                            // The cut point moves to the colon so the value text starts after it.
                            iCaretPrevious = iCaret;
                        }
                        break;

                    case Token.ValueSeparator:
                        if (tokenStateStack.Count == 1 && iCaretDifference > 1)
                        {
                            FyJSONObject valueToken = ParseChild(sData, iCaretPrevious, iCaretDifference);
                            string sKey = keyToken.StringValue;
                            if (!string.IsNullOrEmpty(sKey) && valueToken != null){ jsonObject.Add(sKey, valueToken); }

                            iCaretPrevious = iCaret;
                        }
                        break;

                    case Token.String:
                        // A quote closes an open string when the stack top is a quote, otherwise
                        // opens one, so braces and commas inside strings do not change depth.
                        if (GetToken(tokenStateStack.Peek()) == Token.String)
                        {
                            tokenStateStack.Pop();
                        }
                        else
                        {
                            tokenStateStack.Push(nCharacter);
                        }

                        break;
                }
                ++iCaret;
            }
            return jsonObject;
        }
        /// <summary>
        /// Mirrors ParseObject without keys: top-level commas and the closing bracket cut elements,
        /// which are appended in order, and colons are plain text. For [1,2], the comma at 2 yields
        /// Substring(1, 1) = "1" and the bracket at 4 yields Substring(3, 1) = "2". For [], the
        /// difference is 1, so the array stays empty.
        /// </summary>
        private FyJSONObject ParseArray(string sData)
        {
            FyJSONObject jsonObject = FyJSONObject.CreateArray();

            int iCaret = 0;
            int iCaretPrevious = 0;

            Stack<char> tokenStateStack = new Stack<char>();
            bool bEscaped = false;

            foreach (char nCharacter in sData)
            {
                Token nToken = GetToken(nCharacter);
                // Inside a string only an unescaped quote is a token; a backslash escapes the next character.
                bool bInString = tokenStateStack.Count > 0 && GetToken(tokenStateStack.Peek()) == Token.String;
                if (bInString && (bEscaped || nToken != Token.String)) { nToken = Token.None; }
                bEscaped = bInString && !bEscaped && nCharacter == '\\';
                int iCaretDifference = iCaret - iCaretPrevious;

                switch (nToken)
                {
                    case Token.BeginObject:
                        tokenStateStack.Push(nCharacter);
                        break;

                    case Token.EndObject:
                        tokenStateStack.Pop();
                        break;

                    case Token.BeginArray:
                        tokenStateStack.Push(nCharacter);
                        break;

                    case Token.EndArray:
                        if (tokenStateStack.Count == 1 && iCaretDifference > 1)
                        {
                            FyJSONObject valueToken = ParseChild(sData, iCaretPrevious, iCaretDifference);
                            if (valueToken != null) { jsonObject.Add(valueToken); }
                            iCaretPrevious = iCaret;
                        }
                        tokenStateStack.Pop();
                        break;

                    case Token.ValueSeparator:
                        if (tokenStateStack.Count == 1 && iCaretDifference > 1)
                        {
                            FyJSONObject valueToken = ParseChild(sData, iCaretPrevious, iCaretDifference);
                            if (valueToken != null) { jsonObject.Add(valueToken); }
                            iCaretPrevious = iCaret;
                        }
                        break;

                    case Token.String:
                        if (GetToken(tokenStateStack.Peek()) == Token.String)
                        {
                            tokenStateStack.Pop();
                        }
                        else
                        {
                            tokenStateStack.Push(nCharacter);
                        }

                        break;
                }
                ++iCaret;
            }
            return jsonObject;
        }
    }

    //A class that can turn a JSONObject structure into a formatted JSON string
    private class Serializer
    {
        /// <summary>
        /// One builder collects the whole output across recursive Execute calls, so each Serializer
        /// serves a single serialization.
        /// </summary>
        readonly StringBuilder _stringBuilder;
        /// <summary>
        /// When false, indentation and NewLine write nothing, giving single-line output that still
        /// keeps the spaces in ", " and ": ".
        /// </summary>
        readonly bool _prettyPrint;
        public Serializer(bool bPrettyPrint = true)
        {
            _stringBuilder = new StringBuilder();
            _prettyPrint = bPrettyPrint;
        }

        void IndentTo(int nIndentation)
        {
            for (int i = 0; i < nIndentation; ++i) { _stringBuilder.Append('\t'); }
        }
        public void NewLine() { if (_prettyPrint) { _stringBuilder.Append('\n'); } }

        /// <summary>
        /// Indents only when pretty printing; text that is exactly a newline is dropped, so line
        /// breaks come only from NewLine.
        /// </summary>
        public void Append(string sValue, int nIndentation = 0)
        {
            if (_prettyPrint) { IndentTo(nIndentation); }
            if (sValue != "\n") { _stringBuilder.Append(sValue); }
        }
        void Append(char nValue, int nIndentation = 0)
        {
            if (_prettyPrint) { IndentTo(nIndentation); }
            if (nValue != '\n') { _stringBuilder.Append(nValue); }
        }

        void BeginArray(int nIndentation = 0) { Append('[', nIndentation); }
        void EndArray(int nIndentation = 0) { Append(']', nIndentation); }
        void BeginString(int nIndentation = 0) { Append('\"', nIndentation); }
        void EndString(int nIndentation = 0) { Append('\"', nIndentation); }
        void BeginObject(int nIndentation = 0) { Append('{', nIndentation); }
        void EndObject(int nIndentation = 0) { Append('}', nIndentation); }

        // Quote, backslash and control characters get JSON escapes.
        static string Escape(string sValue)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (char nCharacter in sValue)
            {
                int iShort = "\"\\\b\f\n\r\t".IndexOf(nCharacter);
                if (iShort >= 0) { stringBuilder.Append('\\').Append("\"\\bfnrt"[iShort]); }
                else if (nCharacter < ' ') { stringBuilder.Append("\\u").Append(((int)nCharacter).ToString("x4", CultureInfo.InvariantCulture)); }
                else { stringBuilder.Append(nCharacter); }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// No indent argument, so separators follow the previous text directly, and with pretty
        /// printing the trailing space stays before the line break.
        /// </summary>
        void AddValueSeparator() { Append(", "); }
        void AddNameSeparator() { Append(": "); }

        /// <summary>
        /// Appends jsonObject to the shared builder and returns everything written so far; the
        /// results of nested calls are ignored, and only the outermost return is the finished text.
        /// Pretty output of {"a":[1,2]} is these lines: {, tab "a": [, two tabs 1 with its ", ",
        /// two tabs 2, tab ], and }.
        /// </summary>
        public string Execute(FyJSONObject jsonObject, int nIndentation = 0)
        {
            // Scalars are indented only as array elements; inside an object they follow ": " on
            // the key's line.
            int iIndentation = jsonObject.Parent != null && jsonObject.Parent.IsArray ? nIndentation : 0;
            int iArrayCount = 0;

            switch (jsonObject.Type)
            {
                case JSONType.Null:
                    Append("null", iIndentation);
                    break;

                case JSONType.Boolean:
                    Append(jsonObject.BooleanValue == true ? "true" : "false", iIndentation);
                    break;

                case JSONType.Float:
                    // The format always keeps one decimal, so a whole float such as 2 prints as
                    // 2.0 and parses back as a Float, not an Integer. It rounds to five decimals,
                    // so 0.123456 gives 0.12346, and zero prints as 0.0.
                    Append(jsonObject.FloatValue.ToString("0.0####;-0.0####;0.0", CultureInfo.InvariantCulture), iIndentation);
                    break;

                case JSONType.Integer:
                    Append(jsonObject.IntegerValue.ToString(CultureInfo.InvariantCulture), iIndentation);
                    break;

                case JSONType.String:
                    BeginString(iIndentation);
                    Append(Escape(jsonObject.StringValue));
                    EndString();
                    break;

                case JSONType.Array:
                    bool bArrayElements = jsonObject.ArrayValue.Count > 0;
                    // An array that is an object's value starts on the key's line and gets no
                    // indent; the root and array elements use nIndentation.
                    BeginArray(jsonObject.Parent != null && jsonObject.Parent.IsArray == false ? 0 : nIndentation);
                    if (bArrayElements)
                    {
                        NewLine();
                        foreach (FyJSONObject element in jsonObject.ArrayValue)
                        {
                            Execute(element, nIndentation + 1);
                            // iArrayCount counts the elements written, so the separator and line
                            // break go between elements and never after the last one.
                            if (iArrayCount++ < jsonObject.ArrayValue.Count - 1)
                            {
                                AddValueSeparator();
                                NewLine();
                            }
                        }
                        NewLine();
                    }
                    // An empty array closes right after its opening bracket as []; otherwise the
                    // closing bracket goes on its own line at this node's depth.
                    EndArray(bArrayElements ? nIndentation : 0);
                    break;

                case JSONType.Object:
                    bool bObjectElements = jsonObject.ObjectValue.Keys.Count > 0;
                    BeginObject(jsonObject.Parent != null && jsonObject.Parent.IsArray == false ? 0 : nIndentation);
                    if (bObjectElements)
                    {
                        NewLine();
                        Dictionary<string, FyJSONObject> jsonDictionary = jsonObject.ObjectValue;
                        foreach (KeyValuePair<string, FyJSONObject> pair in jsonDictionary)
                        {
                            // Keys sit one level deeper than the braces and are escaped the same
                            // way as string values.
                            BeginString(nIndentation + 1);
                            Append(Escape(pair.Key));
                            EndString();

                            AddNameSeparator();
                            Execute(pair.Value, nIndentation + 1);
                            if (iArrayCount++ < jsonDictionary.Count - 1)
                            {
                                AddValueSeparator();
                                NewLine();
                            }
                        }
                        NewLine();
                    }
                    EndObject(bObjectElements ? nIndentation : 0);
                    break;
            }
            return _stringBuilder.ToString();
        }
    }

    #endregion

    #region PROPERTIES

    /// <summary>
    /// Set by Add and Acquire to the node that received this one; the serializer reads it to choose
    /// indentation. Roots and the nodes returned by Clone have none.
    /// </summary>
    public FyJSONObject Parent { get; private set; }
    /// <summary>
    /// Selects which value property the serializer reads; Add switches it to Array or Object
    /// without clearing the other values.
    /// </summary>
    public JSONType Type { get; private set; }
    public bool BooleanValue { get; private set; }
    public float FloatValue { get; private set; }
    public int IntegerValue { get; private set; }
    public string StringValue { get; private set; }
    /// <summary>
    /// These two lists are assigned only in the constructors and Reset, never to null, so counts
    /// and lookups need no null checks.
    /// </summary>
    public List<FyJSONObject> ArrayValue { get; private set; }
    public Dictionary<string, FyJSONObject> ObjectValue { get; private set; }

    #endregion

    #region PROPERTIES_READ_ONLY

    public bool IsNull { get { return Type == JSONType.Null; } }
    public bool IsBoolean { get { return Type == JSONType.Boolean; } }
    public bool IsFloat { get { return Type == JSONType.Float; } }
    public bool IsInteger { get { return Type == JSONType.Integer; } }
    public bool IsString { get { return Type == JSONType.String; } }
    public bool IsArray { get { return Type == JSONType.Array; } }
    public bool IsObject { get { return Type == JSONType.Object; } }

    #endregion

    #region CONSTRUCTOR

    /// <summary>
    /// Starts as an empty Object with an empty string and empty collections, so the Create helpers
    /// and implicit conversions only override Type and one value.
    /// </summary>
    public FyJSONObject()
    {
        Type = JSONType.Object;

        StringValue = string.Empty;
        ArrayValue = new List<FyJSONObject>();
        ObjectValue = new Dictionary<string, FyJSONObject>();
    }
    /// <summary>
    /// Makes a deep copy through Clone and takes over the clone's values, including its lists; the
    /// copy's Parent ends up null because Clone never sets one on the node it returns.
    /// </summary>
    public FyJSONObject(FyJSONObject other)
    {
        FyJSONObject jsonObject = Clone(other);

        Type = jsonObject.Type;
        Parent = jsonObject.Parent;

        BooleanValue = jsonObject.BooleanValue;
        FloatValue = jsonObject.FloatValue;
        IntegerValue = jsonObject.IntegerValue;
        StringValue = jsonObject.StringValue;
        ArrayValue = jsonObject.ArrayValue;
        ObjectValue = jsonObject.ObjectValue;
    }

    #endregion

    #region METHODS_PREDEFINED

    /// <summary>
    /// Each helper starts from the default empty node. Add can still change Type later, so calling
    /// Add on a Null node turns it into an Array.
    /// </summary>
    public static FyJSONObject CreateObject()
    {
        return new FyJSONObject() { Type = JSONType.Object };
    }
    public static FyJSONObject CreateArray()
    {
        return new FyJSONObject() { Type = JSONType.Array };
    }
    public static FyJSONObject CreateNull()
    {
        return new FyJSONObject() { Type = JSONType.Null };
    }

    #endregion

    #region METHODS_PUBLIC

    /// <summary>
    /// Returns this node to the default empty Object and drops its parent link; new collections
    /// replace the old ones, so any reference already taken to an old list keeps its contents.
    /// </summary>
    public void Reset()
    {
        Type = JSONType.Object;
        Parent = null;
        BooleanValue = false;
        FloatValue = 0;
        IntegerValue = 0;

        StringValue = string.Empty;
        ArrayValue = new List<FyJSONObject>();
        ObjectValue = new Dictionary<string, FyJSONObject>();
    }

    /// <summary>
    /// Copies recursively: object and array children are cloned and re-added, which sets their
    /// Parent to the new node, and scalar fields are copied as they are. The returned node has no
    /// Parent.
    /// </summary>
    public static FyJSONObject Clone(FyJSONObject other)
    {
        FyJSONObject jsonObject = new FyJSONObject() { Type = other.Type };
        if (other.IsObject)
        {
            foreach (KeyValuePair<string, FyJSONObject> pair in other.ObjectValue) { jsonObject.Add(pair.Key, FyJSONObject.Clone(pair.Value)); }
        }
        if (other.IsArray)
        {
            foreach (FyJSONObject element in other.ArrayValue) { jsonObject.Add(FyJSONObject.Clone(element)); }
        }
        jsonObject.BooleanValue = other.BooleanValue;
        jsonObject.FloatValue = other.FloatValue;
        jsonObject.IntegerValue = other.IntegerValue;
        jsonObject.StringValue = other.StringValue;

        return jsonObject;
    }
    /// <summary>
    /// Follows each key or index in order from this node, skipping a step that finds nothing
    /// instead of stopping, and returns null if no step moved. For {"a":{"b":1}}, Traverse("a",
    /// "x", "b") skips "x" and returns the node 1, while Traverse("x") returns null.
    /// </summary>
    public FyJSONObject Traverse(params FyJSONObject[] traverseVia)
    {
        FyJSONObject jsonObject = this;
        foreach (FyJSONObject via in traverseVia)
        {
            FyJSONObject newJsonObject = jsonObject[via];
            if(newJsonObject != null) { jsonObject = newJsonObject; }
        }
        return !ReferenceEquals(jsonObject, this) ? jsonObject : null;
    }

    //Adding values to arrays
    public void Add(FyJSONObject value) { Type = JSONType.Array; value.Parent = this; ArrayValue.Add(value); }
    /// <summary>
    /// Places value before the element now at index; List.Insert throws when index is negative or
    /// greater than Count.
    /// </summary>
    public void Add(int index, FyJSONObject value) { Type = JSONType.Array; value.Parent = this; ArrayValue.Insert(index, value); }

    //Adding values to dictionaries
    public void Add(string key, FyJSONObject value) { Type = JSONType.Object; value.Parent = this; ObjectValue.Add(key, value); }

    //Indexers
    public FyJSONObject this[int index]
    {
        get
        {
            return ContainsIndex(index) ? ArrayValue[index] : null;
        }
        set
        {
            // Inserts rather than replaces: setting [0] to x on [a, b] gives [x, a, b].
            ArrayValue.Insert(index, value);
        }
    }
    public FyJSONObject this[string key]
    {
        get
        {
            return ContainsKey(key) ? ObjectValue[key] : null;
        }
        set
        {
            // Adds or replaces a value, whereas Add(string, ...) throws on an existing key.
            ObjectValue[key] = value;
        }
    }
    public FyJSONObject this[FyJSONObject key]
    {
        get
        {
            // Like the string and int indexers, a missing key or index gives null.
            if (key.IsString)
                return this[key.StringValue];
            if (key.IsInteger)
                return this[key.IntegerValue];
            return null;
        }
        set
        {
            // A string key converts implicitly to its StringValue and an integer key to its
            // IntegerValue, with the same replace and insert behaviour as the other setters; keys
            // of any other type are ignored.
            if(key.IsString)
            {
                ObjectValue[key] = value;
            }
            else if(key.IsInteger)
            {
                ArrayValue.Insert(key, value);
            }
        }
    }

    public bool ContainsKey(string key) { return ObjectValue.ContainsKey(key); }
    /// <summary>
    /// Negative indices and indices at or past Count fall outside the array.
    /// </summary>
    public bool ContainsIndex(int index) { return index >= 0 && index < ArrayValue.Count; }

    //Acquire an element in the dictionary and don't bother with checks
    public FyJSONObject Acquire(string key) { if (!ContainsKey(key)) { ObjectValue[key] = new FyJSONObject(); ObjectValue[key].Parent = this; } return ObjectValue[key]; }

    //Try to get an element in the dictionary with a fall-back
    public FyJSONObject TryGet(string key, FyJSONObject defaultValue) { return ContainsKey(key) ? ObjectValue[key] : defaultValue; }

    #endregion

    #region METHODS_IMPLICIT
    //Implicit conversion between FyJSONObject and supported primitive types, so we can treat FyJSONObject as a primitive when possible

    public static implicit operator FyJSONObject(bool booleanValue) { return new FyJSONObject() { Type = JSONType.Boolean, BooleanValue = booleanValue }; }
    /// <summary>
    /// Reading conversions return the stored field whatever the Type, so an Integer node read as
    /// float gives 0. A null node, such as a missing key returned by an indexer, throws
    /// NullReferenceException.
    /// </summary>
    public static implicit operator bool(FyJSONObject jsonObject) { return jsonObject.BooleanValue; }

    public static implicit operator FyJSONObject(float floatValue) { return new FyJSONObject() { Type = JSONType.Float, FloatValue = floatValue }; }
    public static implicit operator float(FyJSONObject jsonObject) { return jsonObject.FloatValue; }

    public static implicit operator FyJSONObject(int integerValue) { return new FyJSONObject() { Type = JSONType.Integer, IntegerValue = integerValue }; }
    public static implicit operator int(FyJSONObject jsonObject) { return jsonObject.IntegerValue; }

    public static implicit operator FyJSONObject(string stringValue) { return new FyJSONObject() { Type = JSONType.String, StringValue = stringValue }; }
    public static implicit operator string(FyJSONObject jsonObject) { return jsonObject.StringValue; }

    #endregion

    /// <summary>
    /// A new Serializer is made per call because its builder keeps everything written; pass false
    /// for single-line output.
    /// </summary>
    public string Serialize(bool prettyPrint = true)
    {
        Serializer serializer = new Serializer(prettyPrint);
        return serializer.Execute(this);
    }
    /// <summary>
    /// The text may be any JSON value, so "42" gives an Integer node rather than an Object.
    /// </summary>
    public static FyJSONObject Deserialize(string data)
    {
        Deserializer deserializer = new Deserializer();
        return deserializer.Execute(data);
    }

    /// <summary>
    /// Yields at most one item: the dictionary or list enumerator itself, not the elements. Scalar
    /// and Null nodes yield nothing.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
        if (IsObject) { yield return ObjectValue.GetEnumerator(); }
        if (IsArray) { yield return ArrayValue.GetEnumerator(); }
    }
}
