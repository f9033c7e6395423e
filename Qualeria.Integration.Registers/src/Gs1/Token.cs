/*
 * Token response types. Setting expires_in stamps Expires in local time, so 3600 means one hour
 * after deserialisation.
 */
using System;

namespace Qualeria.Integration.Registers.Gs1
{
    class Token
    {
        private int _expires_in;

        public string token_type { get; set; }
        public int expires_in { get { return _expires_in; } set { _expires_in = value; Expires = DateTime.Now.AddSeconds(expires_in); } }
        public int ext_expires_in { get; set; }
        public string access_token { get; set; }
        public DateTime? Expires { get; set; }
    }

    class ExchangeToken
    {
        /// <summary>
        /// Access JWT returned by the exchange step.
        /// </summary>
        public string accessToken { get; set; }
    }
}
