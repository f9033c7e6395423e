/*
 * Keeps each product's licence in its own .dat file under the common application data folder, in a
 * SYSTEM section with keys P, D, T, C, K, CI and SP. Product, date, trial days, checksum and
 * special code are stored encoded, while the licence key and customer id are stored as given. The
 * machine key is derived from this computer's disk serial and name on every call. The current date
 * comes from the local clock through the inherited date logic.
 */
using System;
using System.IO;

namespace ZendaRa.Tools
{
    public class ZenvoriaFileLicenseClient : ZendaRaClient
    {
        public ZenvoriaFileLicenseClient()
        {
        }

        public override string GetZenvoriaMachineKey()
        {
            // The key is not cached, so each call queries WMI again.
            var hardWareInfo = new HardwareInfo();
            return HumanBase32.EncodeText(hardWareInfo.GetZenvoriaMachineKey());
        }

        protected internal override LicenseStatusInfo ReadLicenseCore(string productId)
        {
            var result = new LicenseStatusInfo();
            string file = ZenvoriaFileLicenseClient.GetLicenseFilePath(productId);

            // A missing file throws MissingLicenseException instead of returning null.
            if (!File.Exists(file))
            {
                throw new MissingLicenseException(productId, string.Format("Error fetching licenseinformation for product id {0}", productId));
            }

            try
            {
                var ini = new IniFile(file);

                string license = ini.IniReadValue("SYSTEM", "K");
                string customerId = ini.IniReadValue("SYSTEM", "CI");

                string date = HumanBase32.DecodeText(ini.IniReadValue("SYSTEM", "D"));
                string TrialDays = HumanBase32.DecodeText(ini.IniReadValue("SYSTEM", "T"));
                string crc = HumanBase32.DecodeText(ini.IniReadValue("SYSTEM", "C"));
                // SP is decoded even when it is empty, since WriteLicenseCore stores an empty
                // string for a null special code.
                string specialCode = HumanBase32.DecodeText(ini.IniReadValue("SYSTEM", "SP"));

                this.FillLicenseStatusInfo(result, productId, license, customerId, date, TrialDays, crc, specialCode);
            }
            catch (Exception ex)
            {
                throw new MissingLicenseException(productId, string.Format("Error fetching licenseinformation for product id {0}", productId), ex);
            }

            return result;
        }

        private static string GetLicenseFilePath(string productId)
        {
            // The path is the common application data folder, a fixed subfolder, then
            // productId.dat, with the product id used as given.
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Qualeria\" + productId + ".dat";
        }

        protected internal override bool ExtendTrialPeriodCore(string productCode, int trialDays)
        {
            bool result = false;
            string file = ZenvoriaFileLicenseClient.GetLicenseFilePath(productCode);

            if (!File.Exists(file))
            {
                throw new MissingLicenseException(productCode, string.Format("Error fetching licenseinformation for product id {0}", productCode));
            }

            try
            {
                // Restarts the trial from today's date; the file must already exist, or
                // MissingLicenseException is thrown above.
                string CurrentDate = this.GetCurrentDate();
                string CRC = this.GenerateCrc(productCode + CurrentDate + trialDays);

                var ini = new IniFile(file);
                ini.IniWriteValue("SYSTEM", "D", HumanBase32.EncodeText(CurrentDate));
                ini.IniWriteValue("SYSTEM", "T", HumanBase32.EncodeText(trialDays.ToString()));
                ini.IniWriteValue("SYSTEM", "C", HumanBase32.EncodeText(CRC));
                result = true;
            }
            catch (Exception)
            {
                //Fil kan ikke åbnes
                throw new MissingLicenseException(productCode, string.Format("Error fetching licenseinformation for product id {0}", productCode));
            }
            return result;
        }

        protected internal override bool WriteLicenseCore(string CustomerId, string LicenseKey, string SpecialCode)
        {
            // LicenseOk is not consulted: the file named by the product id parsed from the key
            // receives the key, customer id and special code.
            LicenseInfo licenseInfo = this.CheckLicense(CustomerId, LicenseKey);
            bool result;
            string file = ZenvoriaFileLicenseClient.GetLicenseFilePath(licenseInfo.ProductId);

            try
            {
                var ini = new IniFile(file);
                ini.IniWriteValue("SYSTEM", "K", LicenseKey);
                ini.IniWriteValue("SYSTEM", "CI", CustomerId);
                ini.IniWriteValue("SYSTEM", "SP", SpecialCode != null ? HumanBase32.EncodeText(SpecialCode) : string.Empty);
                result = true;
            }
            catch (Exception)
            {
                result = false;
                //Fil kan ikke åbnes   
            }
            return result;
        }

        protected internal override bool RemoveLicenseCore(string productCode)
        {
            string file = ZenvoriaFileLicenseClient.GetLicenseFilePath(productCode);
            if (File.Exists(file))
            {
                try
                {
                    var ini = new IniFile(file);
                    // Blanks only the licence key; returns false when the file is missing or
                    // cannot be written.
                    ini.IniWriteValue("SYSTEM", "K", "");
                    return true;
                }
                catch
                {
                    return false;
                }
            }

            return false;
        }

        protected internal override bool InitLicenseCore(string productId, int TrialDays)
        {
            bool returData;
            string file = ZenvoriaFileLicenseClient.GetLicenseFilePath(productId);

            try
            {
                string CurrentDate = this.GetCurrentDate();
                string CRC = this.GenerateCrc(productId + CurrentDate + TrialDays);

                // An existing file is left unchanged and still reports success, so repeated calls
                // do not restart a trial.
                if (!File.Exists(file))
                {
                    string CompanyFolder = Path.GetDirectoryName(file);
                    if (!Directory.Exists(CompanyFolder))
                    {
                        Directory.CreateDirectory(CompanyFolder);
                    }

                    var ini = new IniFile(file);
                    // An empty product id creates the folder but writes no values, and the method
                    // still returns true.
                    if (productId.Length > 0)
                    {
                        ini.IniWriteValue("SYSTEM", "P", HumanBase32.EncodeText(productId));
                        ini.IniWriteValue("SYSTEM", "D", HumanBase32.EncodeText(CurrentDate));
                        ini.IniWriteValue("SYSTEM", "T", HumanBase32.EncodeText(TrialDays.ToString()));
                        ini.IniWriteValue("SYSTEM", "C", HumanBase32.EncodeText(CRC));
                    }
                }
                returData = true;
            }
            catch (Exception)
            {
                // Any failure creating the folder or writing the file returns false instead of
                // throwing.
                returData = false;
                //Fil kan ikke åbnes   
            }
            return returData;
        }


        public void InitTrialLicenseInFile(string productCode, int trialDays)
        {
            string productCodeTrimmed = this.TrimNull(productCode);
            this._location = ZendaRaClient.PrivateStorage.File;
            // InitLicense forwards to InitLicenseCore above.
            this.InitLicense(productCodeTrimmed, trialDays);
        }
    }
}
