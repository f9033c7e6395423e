using System;
using System.Linq;
using ZendaRa.Tools;


namespace ZendaRa
{
    /// <summary>
    /// Container to keep information of the license file
    /// </summary>
    public class LicenseStatusInfo
    {
        /// <summary>
        /// license is valid 
        /// </summary>
        public bool LicenseOk;

        /// <summary>
        /// customer number
        /// </summary>
        public CustomerIdInfo CustomerInfo;

        /// <summary>
        /// number of users the licenis aalid for
        /// </summary>
        public int NumberOfUsers;

        /// <summary>
        /// machine id this license is valid for
        /// </summary>
        public string MachineId;

        /// <summary>
        /// expire date. Program might expire after this date if trail key
        /// </summary>
        public DateTime ExpireDate;

        /// <summary>
        /// remaining days of the trial period
        /// </summary>
        public int RemainingTrialDays;

        /// <summary>
        /// number of trial days
        /// </summary>
        public int TrailDays;

        /// <summary>
        /// license key that has been used (either validated or trial)
        /// </summary>
        public string LicenseKey;

        /// <summary>
        /// user defined special code
        /// useful for "school" versions and things like this
        /// </summary>
        public string SpecialCode;

        /// <summary>
        /// indicates that product is running in trial mode
        /// </summary>
        public bool IsTrialVersion
        {
            get
            {
                if (LicenseOk) // license is valid...
                    return false;// ... so it is not trial
                if (RemainingTrialDays > 0) // license is not valid...
                    return true; // ... but trial days available, so trial mode
                return false; // neiter valid license, nor trail versin available
            }
        }

        /// <summary>
        /// indicates wether this is a school version or not
        /// </summary>
        public bool IsSchoolVersion
        {
            get
            {
                return SpecialCode?.Contains("SCHOOL") ?? false;
            }
        }

        internal LicenseStatusInfo()
        {
            LicenseOk = false;
            CustomerInfo = null;
            NumberOfUsers = 0;
            MachineId = "";
            RemainingTrialDays = -1;
            TrailDays = 0;
        }
    }


    /// <summary>
    /// Exception thrown if the license or the trial period has expired
    /// </summary>
    public class LicenseExpiredException : Exception
    {
        string _message;
        public override string Message
        {
            get
            {
                return _message;
            }
        }

        public string ProductCode { get; private set; }

        public string ProductName { get; private set; }

        public LicenseExpiredException(string message, string productCode, string productName)
        {
            _message = message;
            ProductCode = productCode;
            ProductName = productName;
        }


    }


}
