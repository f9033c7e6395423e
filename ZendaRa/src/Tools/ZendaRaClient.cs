/*
 * Defines the licence workflow that the database and file clients share, independent of storage.
 * Public methods forward to abstract Core methods that each subclass implements for its storage.
 * FillLicenseStatusInfo turns the raw stored values (licence key, customer id, install date, trial
 * days, checksum, special code) into a LicenseStatusInfo by validating the customer id, the
 * licence key and the trial checksum. The current date used for trial and expiry arithmetic comes
 * from the inherited date logic, and a caller can pin it through GetLicenseStatus(productId,
 * today).
 */
#region

using System;
using System.Data.SqlClient;

#endregion

namespace ZendaRa.Tools
{
    public abstract class ZendaRaClient : ZendaRaCore
    {
        public const int DEFAULT_NUMBER_OF_TRIALDAYS = 14;
        /// <summary>
        /// Selects where the database client takes the current date from; File is the default set
        /// by this constructor.
        /// </summary>
        protected internal ZendaRaClient.PrivateStorage _location;
        protected internal const int NUMBEROFTRIALUSERS = 1;

        public ZendaRaClient()
        {
            this._location = ZendaRaClient.PrivateStorage.File;
        }

        public bool InitLicense(string productId, int trialDays)
        {
            return this.InitLicenseCore(productId, trialDays);
        }

        public bool WriteLicense(string customerId, string licenseKey, string specialCode)
        {
            return this.WriteLicenseCore(customerId, licenseKey, specialCode);
        }

        public bool RemoveLicense(string productCode)
        {
            return this.RemoveLicenseCore(productCode);
        }

        public LicenseStatusInfo GetLicenseStatus(string productId, DateTime today)
        {
            // The pinned date stays on the instance, so later calls without a date keep using it.
            this._today = today;
            return this.GetLicenseStatus(productId);
        }

        public LicenseStatusInfo GetLicenseStatus(string productId)
        {
            var result = new LicenseStatusInfo();

            return this.ReadLicenseCore(productId);
        }

        public bool InitLicenseStorage(string productId, int TrialDays)
        {
            bool result = false;
            try
            {
                result = this.InitLicenseCore(productId, TrialDays);
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }

        public bool ExtendTrialPeriod(string productCode, int trialDays)
        {
            return this.ExtendTrialPeriodCore(productCode, trialDays);
        }
        /// <summary>
        /// TrialDays must be numeric text, because Convert.ToInt32 throws on any other text and
        /// turns null into 0.
        /// </summary>
        protected internal void FillLicenseStatusInfo(LicenseStatusInfo status, string productId, string licenseKey, string customerId, string date, string TrialDays, string crc, string specialCode)
        {
            CustomerIdInfo customeridCheck = this.CheckCustomerId(customerId);
            status.CustomerInfo = customeridCheck;
            status.LicenseKey = licenseKey;
            status.TrailDays = Convert.ToInt32(TrialDays);
            LicenseInfo licenseInfo = this.CheckLicense(customeridCheck.CustomerId, licenseKey);
            status.ExpireDate = licenseInfo.ExpireDate;
            status.LicenseOk = licenseInfo.LicenseOk;
            status.MachineId = licenseInfo.MachineId;

            // The trial checksum covers product id, install date and trial days; a stored date or
            // trial count changed without recomputing it fails this comparison and leaves zero
            // trial days.
            string licenseCRC = this.GenerateCrc((productId + date + TrialDays)).ToUpper();
            string machineKey = this.GetZenvoriaMachineKey();

            if (licenseCRC != crc)
            {
                status.RemainingTrialDays = 0;
            }
            else
            {
                DateTime licenseDate = LicenseDateToDateTime(date);
                TimeSpan licenseTimeSpan = this.LicenseDateToDateTime(this.GetCurrentDate()) - licenseDate;

                if (licenseTimeSpan.TotalDays < 0)
                {
                    status.RemainingTrialDays = 0; // Dato i systemet er endret til en dato, der ligger før "installations" datoen. Normalt Tilbage i tiden.
                }
                else if (status.MachineId == machineKey)
                {
                    // Remaining days are trial days minus elapsed days, e.g. installed three days
                    // ago with 14 trial days gives 11; once more days than the trial length have
                    // passed, the value is negative.
                    status.RemainingTrialDays = ((licenseTimeSpan.Days * -1) + Convert.ToInt32(TrialDays));
                }
                else
                {
                    // When the licence's machine id differs from the local key, no trial days
                    // remain and the reported machine id becomes the local key.
                    status.RemainingTrialDays = 0;
                    status.MachineId = machineKey;
                }
            }

            //Et tidligere krav til trailversion var kun at have en bruger.

            status.NumberOfUsers = status.IsTrialVersion ? ZendaRaClient.NUMBEROFTRIALUSERS : licenseInfo.NumberOfUsers;
            status.SpecialCode = specialCode;
        }

        /// <param name="productNumber">AUPr_Code</param>
        public bool ProductNumberIsSchoolVersion(string productNumber)
        {
            // Returns false only when the client yields a null status, as the database client does
            // for an unknown product; exceptions, such as the file client's missing-licence
            // exception, propagate.
            var status = this.GetLicenseStatus(productNumber);
            return status?.IsSchoolVersion ?? false;
        }

        protected string TrimNull(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }

            // Counts the characters before the first NUL, so "abc\0def" yields "abc" and a string
            // without NUL is returned whole.
            var nullIndex = 0;
            foreach (var c in input.ToCharArray())
            {
                if (c == '\0')
                {
                    break;
                }
                nullIndex++;
            }

            return input.Substring(0, nullIndex);
        }

        protected internal enum PrivateStorage
        {
            Database,
            File
        }

        /// <summary>
        /// Each Core method is implemented per storage; the public wrappers above do nothing beyond
        /// forwarding, apart from GetLicenseStatus pinning the date.
        /// </summary>
        protected internal abstract bool InitLicenseCore(string productId, int trialDays);

        protected internal abstract bool WriteLicenseCore(string customerId, string licenseKey, string specialCode);

        protected internal abstract bool RemoveLicenseCore(string productCode);

        protected internal abstract LicenseStatusInfo ReadLicenseCore(string productId);

        protected internal abstract bool ExtendTrialPeriodCore(string productCode, int trialDays);
    }
}
