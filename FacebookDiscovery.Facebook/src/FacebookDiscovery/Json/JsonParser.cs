/*
 * Turns a JSON text, optionally prefixed by "for (;;);", into nested Dictionary<string, object>
 * and List<object> values, with string, bool, long, double and null leaves. The constructor picks
 * ParseObject or ParseArray by the first character, and both descend through ParseValue, which
 * chooses a parser from one look-ahead character. All the parse methods share a single index
 * passed by ref, and each leaves it just past what it consumed. Malformed input shows a MessageBox
 * and keeps what was built so far. Static helpers then read typed values out of the parsed tree,
 * giving empty, zero, false or null when a key is absent or holds another type, and HasErrors
 * checks a top-level "error" field.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Globalization;

namespace FacebookDiscovery.Json
{
    public class JsonParser
    {
        /// <summary>
        /// Trimmed input, possibly cut down to start at its first '{'; every parse method indexes
        /// into it.
        /// </summary>
        private readonly string _code;

        /// <summary>
        /// Result when the text starts with '{'. It stays an empty dictionary for other input and
        /// becomes null when a "for (;;);" prefix is followed by no '{' at all.
        /// </summary>
        public Dictionary<string, object> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// Result when the text starts with '['; otherwise an empty list.
        /// </summary>
        public List<object> ArrayItems
        {
            get { return _arrayItems; }
        }

        /// <summary>
        /// Set only by HasErrors, from the top-level "error" field; while above zero, HasErrors
        /// returns true without reading the items again.
        /// </summary>
        long _errorCode;
        public string _errorMessage;

        private Dictionary<string, object> _items = new Dictionary<string, object>();        
        private List<object> _arrayItems = new List<object>();


        internal JsonParser(string code)
        {
            // Trim removes surrounding whitespace so that the first character decides the root
            // type.
            _code = code.Trim();

            // Everything before the first '{', the prefix included, is discarded, so a prefixed
            // body is always parsed as an object.
            if (_code.StartsWith("for (;;);"))
            {
                if (_code.IndexOf('{') == -1)
                {
                    _items = null;
                    return;                    
                }
                _code = _code.Substring(_code.IndexOf('{'));
            }

            // Empty or whitespace-only input leaves both collections empty.
            if (_code.Length == 0)
                return;

            int index = 0;



            // Only '{' and '[' start a parse; any other first character leaves both results empty,
            // and HasErrors then reports no error.
            switch (_code.Substring(index, 1))
            {
                case "{":
                    _items = ParseObject(ref index);
                    break;
                case "[":
                    _arrayItems = ParseArray(ref index);
                    break;
            }





        }

        /// <summary>
        /// Reads one object starting at index and leaves index just after its '}' or at the end of
        /// the text. Keys go through KeyName and values through ParseValue, so nested objects and
        /// arrays recurse with the same index. Example: {"a":1,"b":"x"} yields a=1L and b="x", with
        /// index ending at 15.
        /// </summary>
        Dictionary<string, object> ParseObject(ref int index)
        {

            Dictionary<string, object> dict = new Dictionary<string, object>();

            SkipUnimportantChars(ref index);

            // A character other than '{' yields an empty dictionary without moving index past it.
            if (_code[index] != '{')
            {
                return dict;
            }
            index++;

            while (true)
            {
                SkipUnimportantChars(ref index);
                // Running off the end without a closing '}' ends the loop and keeps the pairs read
                // so far.
                if (index >= _code.Length)
                {
                    break;
                }
                if (_code[index] == '}')
                {
                    index++;
                    break;
                }
                // The comma is consumed if present but not required, so pairs separated only by
                // whitespace also parse.
                if (_code[index] == ',')
                {
                    index++;
                    SkipUnimportantChars(ref index);
                }
                // Keys must be quoted with either quote character; anything else stops parsing and
                // returns the partial dictionary.
                if (_code[index] != '"' && _code[index] != '\'')
                {

                    MessageBox.Show("Invalid key name at: " + index + "\r\n" + _code.Substring(index));

                    return dict;
                }
                string key = KeyName(ref index);
                SkipUnimportantChars(ref index);
                if (_code[index] != ':')
                {

                    MessageBox.Show("Invalid key value at: " + index + "\r\n" + _code.Substring(index));

                    return dict;
                }
                index++;

                // Dictionary.Add throws ArgumentException if the same key appears twice in one
                // object.
                dict.Add(key, ParseValue(ref index));


            }
            return dict;
        }

        /// <summary>
        /// Reads one array from '[' to ']' and leaves index after the ']'. Elements go through
        /// ParseObject or ParseValue, so nested arrays recurse too. Example: [1, "a", {}] yields
        /// 1L, "a" and an empty dictionary.
        /// </summary>
        List<object> ParseArray(ref int index)
        {
            List<object> objarray = new List<object>();

            if (_code[index] != '[')
            {

                MessageBox.Show("Invalid array at: " + index + "\r\n" + _code.Substring(index));
                return objarray;
            }

            index++;

            while (true)
            {
                SkipUnimportantChars(ref index);
                if (index >= _code.Length)
                {
                    break;
                }
                if (_code[index] == ']')
                {
                    index++;
                    break;
                }
                // As in ParseObject, a separating comma is skipped when present but not required.
                if (_code[index] == ',')
                {
                    index++;
                }
                SkipUnimportantChars(ref index);

                char c = _code[index];
                switch (c)
                {
                    case '{':
                        objarray.Add(ParseObject(ref index));
                        break;
                    default:
                        // ParseValue leaves index unchanged only when nothing could be read, such
                        // as a stray letter in which ParseNumber finds no number characters; that
                        // case is treated as a malformed element.
                        int start = index;
                        object value = ParseValue(ref index);
                        if (index == start)
                        {
                            MessageBox.Show("Invalid array value at: " + index + "\r\n" + _code.Substring(index));
                            return objarray;
                        }
                        objarray.Add(value);
                        break;
                }

              
            }
            return objarray;
        }

        /// <summary>
        /// Picks a parser from one look-ahead character after whitespace; any character not listed
        /// falls through to ParseNumber.
        /// </summary>
        object ParseValue(ref int index)
        {
            SkipUnimportantChars(ref index);
            switch (_code[index])
            {
                // A ':' in value position shows a message, and the break leads to the final return
                // null.
                case ':':
                    MessageBox.Show("Invalid value parse at: " + index + "\r\n" + _code.Substring(index));
                    break;
                case '{':
                    return ParseObject(ref index);
                case '[':
                    return ParseArray(ref index);
                case '"':
                case '\'':
                    return ParseString(ref index);
                case 't':
                case 'T':
                case 'f':
                case 'F':
                    return ParseTrueFalse(ref index);
                case 'n':
                case 'N':
                    // ParseNull only moves the index; the value itself is null.
                    ParseNull(ref index);
                    return null;
                default:
                    return ParseNumber(ref index);
            }
            return null;
        }

        /// <summary>
        /// Collects signs, digits, dots and exponent letters, then tries long before double.
        /// Examples: "42" gives 42L, "1.5e3" gives 1500.0 under the invariant culture, and text
        /// that parses as neither, like "1-2", gives the long 0.
        /// </summary>
        object ParseNumber(ref int i)
        {
            StringBuilder num = new StringBuilder();
            while (true)
            {
                if (IsJSONNumberValueChar(_code[i]))
                {
                    num.Append(_code[i]);
                    i++;
                    continue;
                }
                break;
            }
            long value;
            double real;
            if (long.TryParse(num.ToString(), out value) || !double.TryParse(num.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out real))
                return value;
            return real;
        }

        /// <summary>
        /// Advances a fixed 4 or 5 characters after checking only the first letter, so the rest of
        /// "true" or "false" is skipped without checking its spelling; capital T and F are accepted
        /// as well.
        /// </summary>
        bool ParseTrueFalse(ref int i)
        {
            SkipUnimportantChars(ref i);
            if (_code[i] == 't' || _code[i] == 'T')
            {
                i += 4;
                return true;
            }
            else if (_code[i] == 'f' || _code[i] == 'F')
            {
                i += 5;
                return false;
            }
            return false;
        }

        void ParseNull(ref int i)
        {
            SkipUnimportantChars(ref i);
            i += 4;
        }

        /// <summary>
        /// Reads a quoted string from its opening quote and leaves index after the next quote of
        /// the same kind, so both '...' and "..." work and the other quote may appear unescaped
        /// inside.
        /// </summary>
        string ParseString(ref int i)
        {
            SkipUnimportantChars(ref i);
            StringBuilder retVal = new StringBuilder();
            char ch = _code[i];


            if (ch == '"' || ch == '\'')
            {
                while (true)
                {
                    i++;
                    if (i >= _code.Length)
                        break;

                    if (_code[i] == ch)
                    {
                        i++;
                        break;
                    }
                    else if (_code[i] == '\\')
                    {
                        // After a backslash, quotes, slash and backslash are copied as they are,
                        // \n becomes "\r\n" and \t becomes a tab, while \b, \f, \r and unknown
                        // escapes are dropped.
                        i++;
                        switch (_code[i])
                        {
                            case '"':                            
                            case '\'':                            
                            case '/':                            
                            case '\\':
                                retVal.Append(_code[i]);
                                break;
                            case 'b':
                                break;
                            case 'f':
                                break;
                            case 'n':
                                retVal.Append("\r\n");
                                break;
                            case 'r':
                                break;
                            case 't':
                                retVal.Append("\t");
                                break;
                            case 'u':
                                i++;
                                string hex2 = _code[i].ToString() + _code[i + 1].ToString() + _code[i + 2].ToString() + _code[i + 3].ToString();
                                i += 3;
                                char ch2 = Convert.ToChar(int.Parse(hex2, NumberStyles.HexNumber));
                                retVal.Append(ch2);
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        retVal.Append(_code[i]);
                        continue;
                    }
                    continue;
                }
            }

            return retVal.ToString();
        }
        private static bool IsJSONNumberValueChar(char c)
        {
            switch (c)
            {
                case '+':
                case '-':
                case '.':
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                case 'E':
                case 'e':
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Copies characters from after the opening quote up to the next identical quote, dropping
        /// CR and LF and copying backslashes as they are; index ends just past the closing quote.
        /// </summary>
        string KeyName(ref int i)
        {
            StringBuilder retVal = new StringBuilder();
            var chr = _code[i];

            i++;
            while (_code[i] != chr)
            {
                if (_code[i] != '\r' && _code[i] != '\n')
                { retVal.Append(_code[i]); }
                i++;
            }
            i++;
            return retVal.ToString();
        }




        /// <summary>
        /// Skips spaces, CR, LF and tabs, stopping at the end of the text, so callers must compare
        /// index with the length themselves.
        /// </summary>
        void SkipUnimportantChars(ref int o)
        {
                    
            while (o < _code.Length && (_code[o] == ' ' || _code[o] == '\r' || _code[o] == '\n' || _code[o] == '\t'))
            {
                o++;
            }
        }


    

        public string ErrorMessage { get { return _errorMessage; } }

        public long ErrorCode { get { return _errorCode; } }

        /// <summary>
        /// A getter with side effects. It first returns true for a stored error code, then reads
        /// the top-level "error" field through GetLong, which accepts a long or a numeric string. A
        /// positive value fills ErrorMessage from errorDescription and errorSummary and stores the
        /// code, and zero or absent clears both. Any exception is turned into a message with its
        /// stack trace and counts as an error.
        /// </summary>
        public bool HasErrors
        {
            get
            {
                try
                {
                    if (this.ErrorCode > 0)
                    {
                        return true;
                    }

                    // _items is null after a bare "for (;;);" body; GetLong returns 0 for that, so
                    // no error is reported.
                    long error = GetLong(_items, "error");
                    if (error > 0)
                    {
                        _errorMessage = string.Format("Facebook JSON error ({0}), Description: ",error) + JsonParser.GetString(_items, "errorDescription") + "\r\n Summary: " + JsonParser.GetString(_items,"errorSummary");

                        _errorCode = error;
                        return true;
                    }

                    _errorCode = 0;
                    _errorMessage = string.Empty;
                    return false;
                }
                catch (Exception e)
                {
                    _errorMessage = e.Message + e.StackTrace;
                    return true;
                }
            }
        }

        /// <summary>
        /// Scans the root array's elements and returns the value of key from the first object whose
        /// entry is a string, or an empty string if none has one.
        /// </summary>
        static internal string GetArrayString(JsonParser resp, string key)
        {
            if (resp == null || resp.ArrayItems == null) return string.Empty;

            foreach (object item in resp.ArrayItems)
            {
                Dictionary<string, object> items = item as Dictionary<string, object>;
                if (items != null && items.ContainsKey(key) && items[key] is string)
                {
                    return items[key] as string;
                }

            }
            return string.Empty;
        }

        private static bool IsJsonObject(object obj)
        {
            //sometimes things are missing, likes ids in this case
            if (obj == null) return false;
            return (obj is Dictionary<string, object>);
        }

        private static bool IsJsonArray(object obj)
        {
            //sometimes things are missing, likes ids in this case
            if (obj == null) return false;
            return (obj is List<object>);
        }

        /// <summary>
        /// Only string values are returned; a key holding a number, bool or object yields an empty
        /// string, as does a null dictionary.
        /// </summary>
        static public string GetString(Dictionary<string, object> obj, string stringName)
        {         
            if (obj == null)
                return string.Empty;

            object strobj;

            if (obj.TryGetValue(stringName,out strobj))
            {
                if (strobj is string)
                {
                    return strobj as string;
                }
            }

            return string.Empty;
        }
        /// <summary>
        /// Only a parsed bool counts, so the string "true" or a missing key gives false.
        /// </summary>
        static public bool GetBool(Dictionary<string, object> obj, string boolName)
        {

           

            if (obj == null)
                return false;

            object o = null;

            if (obj.TryGetValue(boolName, out o))
            {
                if (o is bool)
                {
                    return (bool)o;
                }
            }

            return false;
        }
        /// <summary>
        /// Accepts a parsed long or a numeric string: 7L and "7" both give 7, while "7a", a double
        /// such as 7.5 or a missing key give 0.
        /// </summary>
        static public long GetLong(Dictionary<string, object> obj, string objname)
        {         
            if (obj == null)
                return 0;

            if (!obj.ContainsKey(objname))
                return 0;

            if (obj[objname] is long)
            {
                return (long)obj[objname];                                            
            }
            if (obj[objname] is string)
            {
                long intvalue = 0;
                long.TryParse((string)obj[objname], out intvalue);
                return intvalue;
            }       

            return 0;
        
        }
        /// <summary>
        /// Returns 0 for an index past the end. Only string elements are parsed, so an element
        /// already parsed as a long also gives 0.
        /// </summary>
        static public long GetArrayLong(List<object> obj, int index)
        {

            if (obj.Count-1 < index)
                return 0;

            long intvalue = 0;

            if (obj[index] is string)
            {             
                long.TryParse(obj[index] as string, out intvalue);
            }

            return intvalue;    
        }


        /// <summary>
        /// Works like GetLong but reports success; value is 0 whenever false is returned, including
        /// for an unparseable string.
        /// </summary>
        static public bool TryGetLong(Dictionary<string, object> obj, string objname, out long value)
        {
            value = 0;

            if (obj == null)
                return false;

            if (!obj.ContainsKey(objname))
                return false;

            if (obj[objname] is long)
            {
                value = (long)obj[objname];
                return true;
            }

            if (obj[objname] is string)
            {
                return long.TryParse((string)obj[objname], out value);                
            }

            return false;        
        }


        /// <summary>
        /// Casts to a JSON object only when the value is one; null or any other type gives null.
        /// </summary>
        static public Dictionary<string, object> GetObject(object obj)
        {         
            if (IsJsonObject(obj))
            {
                return (Dictionary<string, object>)obj;
            }

            return null;        
        }
        static public Dictionary<string, object> GetJsonObject(Dictionary<string, object> obj, string objname)
        {            

            if (obj == null)
                return null;

            if (!obj.ContainsKey(objname))
                return null;

            if (IsJsonObject(obj[objname]))
            {
                return (Dictionary<string, object>)obj[objname];
            }

            return null;
        }

        /// <summary>
        /// Overload for values taken from an untyped list or dictionary; a value that is not a
        /// dictionary gives null instead of an exception.
        /// </summary>
        static public Dictionary<string, object> GetJsonObject(object obj, string objname)
        {
            if (obj == null) 
                return null;

            Dictionary<string, object> o = obj as Dictionary<string, object>;
            if (o == null) 
                return null;

            return GetJsonObject(o, objname);
        }

        /// <summary>
        /// A missing key or a value that is not an array gives a new empty list, so callers can
        /// iterate the result without a null check.
        /// </summary>
        static public List<object> GetArray(Dictionary<string, object> obj, String objname)
        {            
            if (!obj.ContainsKey(objname))
                return new List<object>();

            if (IsJsonArray(obj[objname]))
            {
                return (List<object>)obj[objname];
            }

            return new List<object>();
        }

        /// <summary>
        /// Applies the same escape rules as ParseString to text with no surrounding quotes; for
        /// example a\"b becomes a"b, and a\nb becomes a, CR LF, b.
        /// </summary>
        static public String DecodeJSONString(string encodedString)
        {
            StringBuilder retVal = new StringBuilder();

            int i = 0;
            for (; i < encodedString.Length; i++)
            {
                if (encodedString[i] == '\\')
                {
                    i++;
                    switch (encodedString[i])
                    {
                        case '"':
                        case '\'':
                        case '/':
                        case '\\':
                            retVal.Append(encodedString[i]);
                            break;
                        case 'b':
                            break;
                        case 'f':
                            break;
                        case 'n':
                            retVal.Append("\r\n");
                            break;
                        case 'r':
                            break;
                        case 't':
                            retVal.Append("\t");
                            break;
                        case 'u':
                            i++;
                            string hex2 = encodedString[i].ToString() + encodedString[i + 1].ToString() + encodedString[i + 2].ToString() + encodedString[i + 3].ToString();
                            i += 3;
                            char ch2 = Convert.ToChar(int.Parse(hex2, NumberStyles.HexNumber));
                            retVal.Append(ch2);
                            break;
                        default:
                            break;
                    }
                    continue;
                }
                retVal.Append(encodedString[i]);
            }
            return retVal.ToString();
        }

    }
}
