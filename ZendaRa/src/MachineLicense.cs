/*
 * Holds one machine's license seat: user count, expiry text, activation and user name.
 */
namespace ZendaRa
{
	public class MachineLicense
	{
		public int NumberOfUsers;
		public string ExpireDate;
		public bool Activated;
		public string UserName;
		public string MachineId;
	}
}
