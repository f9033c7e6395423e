/*
 * Provides the date handling, checksum helpers and validation of customer ids and licence keys
 * that the licence clients build on. A customer id is three encoded parts joined by dashes: the
 * reversed customer number, a Crc32 hex digest of the reversed number plus the organisation
 * number, and the organisation number. A licence key has six dash-separated parts. The first
 * characters of the first five parts, together with the whole sixth part, encode a digest of those
 * five parts' payloads. Licence checking uses the customer id check and the virtual machine key,
 * which subclasses override, so a key validates only where its machine id equals the local key.
 */
using System;
using System.Security.Cryptography;
using System.Linq;
using System.Text;
using System.Globalization;

namespace ZendaRa.Tools
{
    public class ZendaRaCore
    {
        /// <summary>
        /// Cached current date; DateTime.MinValue means it is not fixed yet, and once set it is
        /// reused for the life of the instance.
        /// </summary>
        protected DateTime _today;

        /// <summary>
        /// Subclasses override this with a hardware or server key; the literal here is the base
        /// fallback.
        /// </summary>
        public virtual string GetZenvoriaMachineKey()
        {
            return "TRAK2R";
        }

        protected internal virtual string GetCurrentDateCore()
        {
            if (this._today == DateTime.MinValue)
            {
                this._today = DateTime.Today;
            }

            // Dates travel as yyyyMMdd strings and are parsed back by LicenseDateToDateTime.
            return this._today.ToString("yyyyMMdd");
        }

        public string GetCurrentDate()
        {
            return this.GetCurrentDateCore();
        }
        public string GenerateCustomerId(string CustomerNr, string OrgNumber)
        {
            return this.GenerateCustomerIdCore(CustomerNr, OrgNumber);
        }

        protected DateTime LicenseDateToDateTime(string LicenseDate)
        {
            // Throws FormatException for any text that is not eight digits forming a valid
            // yyyyMMdd date.
            return DateTime.ParseExact(LicenseDate, "yyyyMMdd", CultureInfo.CurrentCulture.DateTimeFormat);
        }
        public CustomerIdInfo CheckCustomerId(string CustomerId)
        {
            return CheckCustomerIdCore(CustomerId);
        }

        public LicenseInfo CheckLicense(string CustomerId, string LicenseKey)
        {
            return CheckLicenseCore(CustomerId, LicenseKey);
        }

        private LicenseInfo CheckLicenseCore(string CustomerId, string LicenseKey)
        {
            var returnData = new LicenseInfo();
            returnData.MachineId = this.GetZenvoriaMachineKey();

            // Ids and keys that are too short fail early, with the machine id already set to the
            // local key.
            if (CustomerId == null || CustomerId.Length < 10)
            {
                returnData.LicenseOk = false;
                return returnData;
            }

            if (LicenseKey == null || LicenseKey.Length < 15)
            {
                returnData.LicenseOk = false;
                return returnData;
            }
            //CustomberNumber korrekt
            CustomerIdInfo customeridCheck = this.CheckCustomerId(CustomerId);

            string encodedText = "";
            // The loop below collects the first character of every part except the last; after the
            // count check the sixth part is appended, and the whole decodes to the digest text
            // compared further down.
            string[] _split = LicenseKey.Split(new char[]
            {
                '-'
            });
            int num = 0;
            string[] _split2 = _split;
            foreach (string _string in _split2)
            {
                num++;
                if (num < _split.Length)
                {
                    encodedText += _string[0].ToString();
                }
            }

            if (_split == null)
            {
                returnData.LicenseOk = false;
                return returnData;
            }

            // Exactly six parts are required; any other count fails before the payloads are
            // parsed.
            if (_split.Length != 6)
            {
                returnData.LicenseOk = false;
                return returnData;
            }

            encodedText += _split[5];

            // Each of parts 0 to 4 starts with one digest character, so Remove(0, 1) leaves the
            // payload: customer number, machine id, product id, user count and expiry date; the
            // machine id is compared as it stands, not decoded.
            string licenseCustomberNumber = HumanBase32.DecodeText(_split[0].Remove(0, 1));
            string licenseMachineId = _split[1].Remove(0, 1);
            string licenseProductId = HumanBase32.DecodeText(_split[2].Remove(0, 1));
            // Convert.ToInt32 throws if the decoded user count is not numeric, and that exception
            // leaves this method.
            int licenseNumberOfUsers = Convert.ToInt32(HumanBase32.DecodeText(_split[3].Remove(0, 1)));

            string dateString = HumanBase32.DecodeText(_split[4].Remove(0, 1));
            encodedText = HumanBase32.DecodeText(encodedText);

            returnData.CustomerNumber = licenseCustomberNumber;
            returnData.MachineId = licenseMachineId;
            returnData.ProductId = licenseProductId;
            returnData.ExpireDate = this.LicenseDateToDateTime(dateString);
            returnData.NumberOfUsers = licenseNumberOfUsers;

            //Gør licens gyldig i 30 dage
            returnData.ExpireDate = returnData.ExpireDate.AddDays(30);


            string orgMachineId = this.GetZenvoriaMachineKey();

            // The digest input is the five payloads joined by dashes, without their leading digest
            // characters.
            string licenseMd5Text = _split[0].Remove(0, 1) + "-" + _split[1].Remove(0, 1) + "-" + _split[2].Remove(0, 1) + "-" + _split[3].Remove(0, 1) + "-" + _split[4].Remove(0, 1);

            Crc32 md5 = new Crc32();
            String hash = String.Empty;

            byte[] bytes = GetBytes(licenseMd5Text);
            foreach (byte theByte in md5.ComputeHash(bytes))
            {
                hash += theByte.ToString("X2");
            }

            DateTime CurrentDate = this.LicenseDateToDateTime(this.GetCurrentDate());
            // Days truncates, so the key passes only while the expiry with its 30-day extension is
            // at least one whole day ahead; on that day itself Days is 0 and the check fails.
            TimeSpan licenseTimeSpan = returnData.ExpireDate - CurrentDate;

            //Hvis denne er sand, så skulle tallene være de samme !!!!!!

            if ((encodedText == hash.ToUpper()) && (customeridCheck.CustomerNumber == licenseCustomberNumber) && (orgMachineId == licenseMachineId) &&
               (licenseTimeSpan.Days > 0))
            {
                // The key is valid only if the digest, customer number, machine id and date checks
                // all hold; otherwise LicenseOk keeps its default, while the parsed fields stay
                // filled in for callers.
                returnData.LicenseOk = true;
            }
            return returnData;
        }

        /// <summary>
        /// Returns the lowercase hex of the Crc32 digest of the UTF-8 text; FillLicenseStatusInfo
        /// uppercases it before comparing it with the stored checksum.
        /// </summary>
        protected internal string GenerateCrc(string Text)
        {
            var md5 = new Crc32();
            var hash = string.Empty;

            var bytes = GetBytes(Text);
            foreach (var theByte in md5.ComputeHash(bytes))
            {
                hash += theByte.ToString("x2").ToLower();
            }
            return hash;
        }

        private string GenerateCustomerIdCore(string CustomerNr, string OrgNumber)
        {
            string rekkefoelgeProdNr = "";

            CustomerNr = CustomerNr ?? "";
            // Reverses the customer number, e.g. 123 becomes 321; the digest and the first part
            // both use the reversed form.
            for (int i = CustomerNr.Length - 1; i >= 0; i--)
            {
                rekkefoelgeProdNr += CustomerNr[i].ToString();
            }
            CustomerNr = rekkefoelgeProdNr;
            OrgNumber = OrgNumber ?? "";

            string strText = CustomerNr + OrgNumber;

            Crc32 md5 = new Crc32();
            String hash = String.Empty;

            byte[] bytes = GetBytes(strText);
            foreach (byte theByte in md5.ComputeHash(bytes))
            {
                hash += theByte.ToString("x2").ToLower();
            }

            return HumanBase32.EncodeText(CustomerNr) + "-" + HumanBase32.EncodeText(hash) + "-" + HumanBase32.EncodeText(OrgNumber);
        }

        /// <summary>
        /// Kigger om kundenummeret er korrekt og returnerer kundenummeret hvis dette er korrekt
        /// </summary>
        /// <param name="CustomerId">CustomerId</param>
        /// <returns>Kundenummer</returns>
        private CustomerIdInfo CheckCustomerIdCore(string CustomerId)
        {
            var returnData = new CustomerIdInfo();

            // Null ids and ids of ten characters or fewer return the empty default with
            // CustomerIdOk false.
            if ((CustomerId ?? "").Length > 10)
            {
                string[] customerIdParts = CustomerId.Split(new string[] { "-" }, StringSplitOptions.None);
                if (customerIdParts.Count() != 3)
                {
                    return returnData;
                }

                string kundenr = HumanBase32.DecodeText(customerIdParts[0]);
                string md5KundeNr = HumanBase32.DecodeText(customerIdParts[1]);
                string orgnr = HumanBase32.DecodeText(customerIdParts[2]);
                // The digest input is built from the decoded first part before the reversal,
                // matching the reversed number the generator hashed; the reversal below restores
                // the original customer number.
                string strText = kundenr + orgnr;
                string rekkefoelgeKundenr = "";

                for (int i = kundenr.Length - 1; i >= 0; i--)
                {
                    rekkefoelgeKundenr += kundenr[i].ToString();
                }
                kundenr = rekkefoelgeKundenr;

                Crc32 md5 = new Crc32();
                String hash = String.Empty;

                byte[] bytes = GetBytes(strText);
                foreach (byte theByte in md5.ComputeHash(bytes))
                {
                    hash += theByte.ToString("x2").ToLower();
                }

                // The decoded middle part is compared with the uppercase hex digest; on a mismatch
                // all fields keep their empty defaults.
                if (md5KundeNr == hash.ToUpper())
                {
                    returnData.CustomerId = CustomerId;
                    returnData.CustomerNumber = kundenr;
                    returnData.OrgNumber = orgnr;
                    returnData.CustomerIdOk = true;
                }
            }

            return returnData;
        }
        static byte[] GetBytes(string text)
        {
            return System.Text.Encoding.UTF8.GetBytes(text);
        }

        public static string GetEncodedString(string input)
        {
            return HumanBase32.EncodeText(input);
        }

        /// <summary>
        /// Returns the encoded lowercase hex Crc32 digest, the same form as the middle part of a
        /// generated customer id.
        /// </summary>
        public static string GetHash(string data)
        {
            var md5 = new Crc32();
            var hash = string.Empty;

            var bytes = GetBytes(data);
            foreach (var theByte in md5.ComputeHash(bytes))
            {
                hash += theByte.ToString("x2").ToLower();
            }
            hash = HumanBase32.EncodeText(hash);
            return hash;
        }

        public static string GetDecodedText(string encodedText)
        {
            return HumanBase32.DecodeText(encodedText);
        }
    }
}
