/*
 * Tracks the machine licenses bought for one product and splits their user counts between the
 * current machine and all others, counting only activated entries. The this-machine total is a
 * snapshot taken by Init, using MachineID as it stands at that moment, so set MachineID first and
 * call Init again after AddMachineLicense; TotalUsedOtherMachineID is recomputed on each read.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZendaRa
{
	public class PurchasedProducts
	{
		List<MachineLicense> _allMachineLicenses;

		int _totalPurchasedUsers;
		int _totalUsedForThisMachineID;

		public PurchasedProducts(IEnumerable<MachineLicense> lics)
		{
			// A null sequence gives an empty list; otherwise the items are copied into a new list.
			if (lics == null)
				_allMachineLicenses = new List<MachineLicense>();
			else
				_allMachineLicenses = new List<MachineLicense>(lics);
			Init();
		}

		public PurchasedProducts()
		{
			_allMachineLicenses = new List<MachineLicense>();
		}

		public void Init()
		{
			TotalUsedForThisMachineID = GetInitialTotalUsedForThisMachineID();
		}

		private List<MachineLicense> MachineLicenses => _allMachineLicenses.Where(w => w.Activated).ToList();

		public int TotalPurchasedUsers
		{
			get { return _totalPurchasedUsers; }
			set { _totalPurchasedUsers = value; }
		}

		/// <summary>
		/// For example, activated entries of 2 users on this machine and 3 on another give 3.
		/// </summary>
		public int TotalUsedOtherMachineID => 
			MachineLicenses
			.Where(w=>w.Activated)
			.Where(w => w.MachineId != MachineID)
			.Sum(s => s.NumberOfUsers);


		public int TotalUsedForThisMachineID
		{
			get { return _totalUsedForThisMachineID; }
			set { _totalUsedForThisMachineID = value; }
		}

		private int GetInitialTotalUsedForThisMachineID() =>
			MachineLicenses
				.Where(w=>w.Activated)
				.Where(w => w.MachineId == MachineID)
				.Sum(s => s.NumberOfUsers);

		public string MachineID { get; set; }

		public string ProductNumber { get; set; }

		public string ProductName { get; set; }


		public void AddMachineLicense(int numberOfUsers, string machineID, string expireDate, bool active, string userName)
		{

			_allMachineLicenses.Add(new MachineLicense { Activated = (active), ExpireDate = (expireDate), MachineId = (machineID), NumberOfUsers = (numberOfUsers), UserName = userName });
		}

	}

	
}
