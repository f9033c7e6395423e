/*
 * Checks the format of Norwegian (NO) and Danish (DK) company and phone numbers; any other country
 * is rejected.
 */
namespace Qualeria.Integration.Registers.Cvr
{
    using System.Linq;

    public class CvrValidator
    {
        public bool IsValidCompanyNumber(string number, CvrCountry country)
        {
            switch (country)
            {
                case CvrCountry.NO:
                    return IsValiOrgNumber(number);
                case CvrCountry.DK:
                    return IsValidCvrNumber(number);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Mod-11 check on a nine-digit number: the first eight digits are weighted, and the ninth
        /// must equal the control digit. Example "123456785": the sum is 138, 138 % 11 = 6, and 11
        /// - 6 = 5, which matches the last digit. A remainder that gives 10 can never match one
        /// digit, so such numbers fail.
        /// </summary>
        public bool IsValiOrgNumber(string orgNumber)
        {
            if (string.IsNullOrEmpty(orgNumber) || orgNumber.Length != 9 || !long.TryParse(orgNumber, out _))
                return false;

            int sum = 0;
            int[] weights = { 3, 2, 7, 6, 5, 4, 3, 2 };

            for (int i = 0; i < weights.Length; i++)
            {
                sum += (orgNumber[i] - '0') * weights[i];
            }

            int rawRest = 11 - sum % 11;
            int controlDigit = (rawRest == 11 || rawRest == 0) ? 0 : rawRest;

            return controlDigit == orgNumber[8] - '0';
        }

        /// <summary>
        /// Strips one international prefix for the country, then requires exactly eight digits. So
        /// "+4712345678" passes for NO and "004512345678" passes for DK, but "12 34 56 78" does
        /// not.
        /// </summary>
        public bool IsValidPhoneNumber(string phoneNumber, CvrCountry country)
        {
            if (string.IsNullOrWhiteSpace(phoneNumber))
                return false;

            switch (country)
            {
                case CvrCountry.NO:
                    if (phoneNumber.StartsWith("0047", System.StringComparison.Ordinal))
                        phoneNumber = phoneNumber.Substring(4);
                    else if (phoneNumber.StartsWith("+47", System.StringComparison.Ordinal))
                        phoneNumber = phoneNumber.Substring(3);
                    break;
                case CvrCountry.DK:
                    if (phoneNumber.StartsWith("0045", System.StringComparison.Ordinal))
                        phoneNumber = phoneNumber.Substring(4);
                    else if (phoneNumber.StartsWith("+45", System.StringComparison.Ordinal))
                        phoneNumber = phoneNumber.Substring(3);
                    break;
                default:
                    return false;
            }

            return phoneNumber.Length == 8 && phoneNumber.All(char.IsDigit);
        }

        /// <summary>
        /// Danish numbers get a format check only: eight digits, no checksum.
        /// </summary>
        public bool IsValidCvrNumber(string cvrNumber)
        {
            return !string.IsNullOrWhiteSpace(cvrNumber) && cvrNumber.Length == 8 && cvrNumber.All(char.IsDigit);
        }
    }
}
