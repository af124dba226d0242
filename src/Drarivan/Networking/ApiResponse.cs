/*
 * Envelope for every API reply: the serializer maps the keys "error", "response", "p", "m" and "g"
 * onto the protected fields, and since each is Optional, a missing key leaves its default.
 */
using UnityEngine;

namespace Drarivan.Networking
{
    public class ApiResponse<T> : ApiResponse
    {
        public ApiResponse() { }

        public ApiResponse(T response, bool hasPresent, Error error) : base()
        {
            m_response = response;
            m_hasPresent = hasPresent;
            m_error = error;
        }

        public T response { get { return m_response; } }

        [SerializableField("response", "レスポンス"), Optional]
        protected T m_response;
    }

    public abstract class ApiResponse
    {
        protected ApiResponse() { }

        /// <summary>
        /// A reply without an error key yields Error.None, so callers can read hasError without a
        /// null check.
        /// </summary>
        public Error error { get { return m_error != null ? m_error : Error.None; } }
        public bool hasPresent { get { return m_hasPresent; } }
        public bool hasMaintenance { get { return m_hasMaintenance; } }
        public bool updateGold { get { return m_gold != -1; } }
        public int gold { get { return m_gold; } }

        [SerializableField("error", "エラー"), Optional]
        protected Error m_error;
        [SerializableField("p", "未受け取りのプレゼントがあるか"), Optional]
        protected bool m_hasPresent;
        [SerializableField("m", "メンテナンスモードかどうか"), Optional]
        protected bool m_hasMaintenance;
        /// <summary>
        /// -1 marks that no gold was sent; a reply with g:120 gives updateGold true and gold 120.
        /// </summary>
        [SerializableField("g", "所持gold"), Optional]
        protected int m_gold = -1;
    }
}
