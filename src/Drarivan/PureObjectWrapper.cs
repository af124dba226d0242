/*
 * Wraps one value from a plain object tree and answers type tests, casts and child lookups on it,
 * returning children as new wrappers. Lists must be List<object> and dictionaries
 * Dictionary<string, object>; other collection types fail isList and isDictionary.
 */
using System.Collections.Generic;

namespace Drarivan
{
    public struct PureObjectWrapper
    {
        private object m_obj;

        public PureObjectWrapper(object obj)
        {
            m_obj = obj;
        }

        public bool isNull
        {
            get { return m_obj == null; }
        }

        public bool isString
        {
            get { return m_obj is string; }
        }

        public bool isNumber
        {
            get { return false; }
        }

        public bool isList
        {
            get { return m_obj is List<object>; }
        }

        public bool isDictionary
        {
            get { return m_obj is Dictionary<string, object>; }
        }

        /// <summary>
        /// Works for any IList, but a value that is not a list makes this throw
        /// NullReferenceException.
        /// </summary>
        public int listCount
        {
            get { return (m_obj as System.Collections.IList).Count; }
        }

        public int dictionaryCount
        {
            get { return 0; }
        }

        public List<object> listValue
        {
            get
            {
                return m_obj as List<object>;
            }
        }

        public Dictionary<string, object> dictionaryValue
        {
            get
            {
                return m_obj as Dictionary<string, object>;
            }
        }

        /// <summary>
        /// This is a direct cast: a value that is not a string throws InvalidCastException, and
        /// null gives null.
        /// </summary>
        public string stringValue
        {
            get { return (string)m_obj; }
        }

        public object value
        {
            get { return m_obj; }
        }

        // access by DicKey
        public PureObjectWrapper this[DicKey key]
        {
            get
            {
                // Looks up by the key's str. A missing key throws KeyNotFoundException, and a
                // value that is not a dictionary throws NullReferenceException.
                return new PureObjectWrapper(dictionaryValue[key.str]);
            }
        }

        // access by Integer
        public PureObjectWrapper this[int key]
        {
            get
            {
                return new PureObjectWrapper(listValue[key]);
            }
        }

        /// <summary>
        /// On a miss the out wrapper holds null, so its isNull is true.
        /// </summary>
        public bool TryGetValue(DicKey key, out PureObjectWrapper val)
        {
            object val_;
            var res = dictionaryValue.TryGetValue(key.str, out val_);
            val = new PureObjectWrapper(val_);
            return res;
        }

        public bool ContainsKey(DicKey key)
        {
            return dictionaryValue.ContainsKey(key.str);
        }
    }
}
