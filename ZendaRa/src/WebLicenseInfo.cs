/*
 * Carries a license key together with an error message and a numeric error code.
 */
namespace ZendaRa
{
	public class WebLicenseInfo
	{
		public string LicenseKey;
		public string ErrorMessage;
		public int ErrorCode;
	}
}
