using System;


namespace ZendaRa
{
	/// <summary>
	/// Container to keep information of the license file
	/// </summary>
	public class LicenseInfo
	{
		/// <summary>
		/// license is valid 
		/// </summary>
		public bool LicenseOk = false;
		/// <summary>
		/// customer number
		/// </summary>
		public string CustomerNumber = "";
		/// <summary>
		/// product name the license is valid for
		/// </summary>
		public string ProductId = "";
		/// <summary>
		/// number of users the licenis aalid for
		/// </summary>
		public int NumberOfUsers = 0;

		/// <summary>
		/// machine id this license is valid for
		/// </summary>
		public string MachineId = "";

		/// <summary>
		/// expire date. Program might expire after this date if trail key
		/// </summary>
		public DateTime ExpireDate;

	}


	public class MissingLicenseException : Exception
	{
		private string _message;
		public string ProductName { get; private set; }
		public override string Message
		{
			get
			{
				return _message;
			}
		}

		public MissingLicenseException(string productName, string message)
		{
			ProductName = productName;
			this._message = message;
		}

		public MissingLicenseException(string productName, string message, Exception inner)
			: base(message, inner)
		{
			ProductName = productName;
			this._message = message;
		}
	}
}
