/*
 * Chooses the set of server hosts from the HostType picked in the inspector. Every host property
 * indexes m_credentials by the enum's ordinal, so the table rows must stay in HostType order and
 * match its eleven members. Awake publishes the instance as defaultCredentials and decides once,
 * from the domain string, whether both schemes use https; changing m_hostType later does not redo
 * that.
 */
using System;
using UnityEngine;

namespace Drarivan.Networking
{
    public class Credentials : SingletonBehaviour<Credentials>
    {
        /// <summary>
        /// Selects the row of m_credentials that every host property reads.
        /// </summary>
        [SerializeField]
        public HostType m_hostType;

        [NonSerialized]
        public bool m_isUrlSecure = false;

        /// <summary>
        /// Each row holds domain, host, toolHost and assetHost, in HostType order.
        /// </summary>
        static Credential[] m_credentials = new Credential[]{
				new Credential("staging.example:80"        , "staging.example:80"        , "staging.example:80"        , "203.0.113.16" ),
				new Credential("staging.example:443"       , "staging.example:443"       , "staging.example:443"       , "203.0.113.16" ),
				new Credential("api.example:80"        , "api.example:80"        , "api.example:80"        , "cdn.example" ),
				new Credential("api.example:443"       , "api.example:443"       , "api.example:443"       , "cdn.example" ),
                new Credential("203.0.113.16:80" , "203.0.113.16:80" , "203.0.113.16:80" , "203.0.113.16:80" ),
                new Credential("203.0.113.16:443" , "203.0.113.16:443", "203.0.113.16:443", "203.0.113.16:443"), 
                new Credential("203.0.113.17:80", "203.0.113.17:80", "203.0.113.17:80", "203.0.113.17:80" ),
                new Credential("203.0.113.17:443", "203.0.113.17:443", "203.0.113.17:443", "203.0.113.17:443"),
                new Credential("staging2.example:80" ,"staging2.example:80" ,"staging2.example:80" ,"staging2.example:80" ),
                new Credential("staging2-alt.example:443" ,"staging2-alt.example:443" ,"staging2-alt.example:443" ,"staging2-alt.example:443" ),
                new Credential("localhost:18080", "localhost:18080", "localhost:18080", "localhost:18080"),
            };

        public static Credentials defaultCredentials { get; set; }
        /// <summary>
        /// Fixed at false; no setting changes it.
        /// </summary>
        public bool dontEncrypt { get { return false; } }

        public class Credential
        {
            public string domain;
            public string host;
            public string toolHost;
            public string assetHost;

            public Credential(string domain, string host, string toolHost, string assetHost)
            {
                this.domain = domain;
                this.host = host;
                this.toolHost = toolHost;
                this.assetHost = assetHost;
            }
        }

        /// <summary>
        /// Ordinals are the m_credentials indices, so inserting or reordering members shifts every
        /// lookup.
        /// </summary>
        public enum HostType
        {
            JALRIZO_TEST,
            JALRIZO_TEST_HTTPS,
            JALRIZO_SIC,
            JALRIZO_SIC_HTTPS,
            JALRIZO_TEST16,
            JALRIZO_TEST16_HTTPS,
            JALRIZO_TEST17,
            JALRIZO_TEST17_HTTPS,
            JALRIZO_TEST18,
            JALRIZO_TEST18_HTTPS,
            LOCAL,
        }

        void Awake()
        {
            defaultCredentials = this;
            InitUrlSecure();
        }

        public HostType hostType
        {
            get { return m_hostType; }
        }

        /// <summary>
        /// scheme and assetScheme both follow the same m_isUrlSecure flag.
        /// </summary>
        public string scheme
        {
            get
            {
                if (m_isUrlSecure)
                {
                    return "https";
                }
                else
                {
                    return "http";
                }
            }
        }

        public string assetScheme
        {
            get
            {
                if (m_isUrlSecure)
                {
                    return "https";
                }
                else
                {
                    return "http";
                }
            }
        }

        void InitUrlSecure()
        {
            // Secure whenever "443" appears after the first character of the domain: a domain
            // ending in ":443" gives https, and one ending in ":80" or ":18080" gives http.
            int portIndex = domain.IndexOf("443");
            if (portIndex > 0)
            {
                m_isUrlSecure = true;
            }
            else
            {
                m_isUrlSecure = false;
            }
        }

        /// <summary>
        /// Reads the flag from the singleton instance, so it holds the computed value only after
        /// that instance's Awake.
        /// </summary>
        public static bool GetUrlSecure()
        {
            return Instance.m_isUrlSecure;
        }

        public string domain
        {
            get { return m_credentials[(int)hostType].domain; }
        }

        public string apiHost
        {
            get { return m_credentials[(int)hostType].host; }
        }

        /// <summary>
        /// webHost and apiHost return the same host column.
        /// </summary>
        public string webHost
        {
            get { return m_credentials[(int)hostType].host; }
        }

        public string toolHost
        {
            get { return m_credentials[(int)hostType].toolHost; }
        }

        public string assetHost
        {
            get { return m_credentials[(int)hostType].assetHost; }
        }

        /// <summary>
        /// Indexes by ordinal with no bounds check, so a HostType cast from an out-of-range int
        /// throws IndexOutOfRangeException.
        /// </summary>
        public static Credential GetCredential(HostType type) { return m_credentials[(int)type]; }

    }
}
