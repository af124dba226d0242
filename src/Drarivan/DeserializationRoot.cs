/*
 * Walks a tree of plain objects (string-keyed dictionaries, lists, strings and other values) with
 * a cursor kept as a stack of wrappers. The constructor pushes the root. Push by key or index
 * moves down to a child and Pop moves back to the parent, and every type test and value read looks
 * at the top of the stack. EachDic and EachList push each child in turn around a callback, so
 * callers must keep their own Push and Pop calls balanced.
 */
using System;

namespace Drarivan
{
    /// <summary>
    /// Pairs a key string with its UTF-8 bytes, encoded once here; the lookups in this document use
    /// only str. A null string makes GetBytes throw ArgumentNullException.
    /// </summary>
    public class DicKey
    {
        public string str;
        public byte[] utf8Bytes;

        public DicKey(string str)
        {
            this.str = str;
            this.utf8Bytes = System.Text.Encoding.UTF8.GetBytes(str);
        }
    }

    public class DeserializationRoot : IDeserializationRoot
    {
        /// <summary>
        /// The stack holds at most 255 entries, so pushing past that throws
        /// IndexOutOfRangeException. An index of -1 means the stack is empty.
        /// </summary>
        private PureObjectWrapper[] m_stack = new PureObjectWrapper[255];
        private int m_stackIndex = -1;

        public DeserializationRoot(object obj)
        {
            Push(new PureObjectWrapper(obj));
        }

        private PureObjectWrapper current
        {
            get
            {
                return m_stack[m_stackIndex];
            }
        }

        private void Push(PureObjectWrapper obj)
        {
            m_stack[++m_stackIndex] = obj;
        }

        /// <summary>
        /// Pop only moves the index and does not clear the old slot. Popping the root leaves the
        /// index at -1, so the next read of current throws.
        /// </summary>
        public void Pop()
        {
            --m_stackIndex;
        }

        public bool isNull
        {
            get { return current.isNull; }
        }

        public bool isString
        {
            get { return current.isString; }
        }

        public bool isNumber
        {
            get { return current.isNumber; }
        }

        public bool isList
        {
            get { return current.isList; }
        }

        public bool isDictionary
        {
            get { return current.isDictionary; }
        }

        public int listCount
        {
            get { return current.listCount; }
        }

        public int dictionaryCount
        {
            get { return current.dictionaryCount; }
        }

        public string stringValue
        {
            get { return current.stringValue; }
        }

        public object rawValue
        {
            get { return current.value; }
        }

        /// <summary>
        /// Convert rounds to the nearest even number, so a stored 3.7 gives 4 and 2.5 gives 2; a
        /// null value gives 0.
        /// </summary>
        public int intValue
        {
            get
            {
                return Convert.ToInt32(current.value);
            }
        }

        public long longValue
        {
            get
            {
                return Convert.ToInt64(current.value);
            }
        }

        public float floatValue
        {
            get
            {
                return Convert.ToSingle(current.value);
            }
        }

        public double doubleValue
        {
            get
            {
                return Convert.ToDouble(current.value);
            }
        }

        public bool boolValue
        {
            get
            {
                return Convert.ToBoolean(current.value);
            }
        }

        /// <summary>
        /// Moves down to the child under key and returns this for chaining, so the caller owes one
        /// Pop. A missing key throws from the dictionary indexer.
        /// </summary>
        public IDeserializationRoot Push(DicKey key)
        {
            Push(current[key]);
            return this;
        }

        public IDeserializationRoot Push(int key)
        {
            Push(current[key]);
            return this;
        }

        /// <summary>
        /// Pushes only when the key exists, so a Pop is owed only after a true result.
        /// </summary>
        public bool TryPush(DicKey key)
        {
            PureObjectWrapper tmp;
            if (current.TryGetValue(key, out tmp))
            {
                Push(tmp);
                return true;
            }
            return false;
        }

        public bool ContainsKey(DicKey key)
        {
            return current.ContainsKey(key);
        }

        public void EachDic(Action<string> callback)
        {
            // The wrapper is captured before the loop because the pushes inside it change current.
            // Each value sits on top of the stack while the callback runs with its key.
            PureObjectWrapper wrapper = current;

            foreach (var kvp in wrapper.dictionaryValue)
            {
                Push(new PureObjectWrapper(kvp.Value));
                callback(kvp.Key);
                Pop();
            }
        }

        public void EachList(Action callback)
        {
            PureObjectWrapper wrapper = current;

            foreach (var kvp in wrapper.listValue)
            {
                Push(new PureObjectWrapper(kvp));
                callback();
                Pop();
            }
        }
    }
}
