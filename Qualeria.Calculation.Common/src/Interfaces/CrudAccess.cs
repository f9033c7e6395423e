using System.ComponentModel;

namespace Qualeria.Calculation.Common.Interfaces
{
  public class CrudAccess : Utilities.Interfaces.ICRUD
  {
    public event PropertyChangedEventHandler PropertyChanged;
    public event PropertyChangingEventHandler PropertyChanging;
    public bool CanCreate { get; set; }
    public bool CanRead { get; set; }
    public bool CanUpdate { get; set; }
    public bool CanDelete { get; set; }

    public CrudAccess(bool canCreate, bool canRead, bool canUpdate, bool canDelete)
    {
      CanCreate = canCreate;
      CanRead = canRead;
      CanUpdate = canUpdate;
      CanDelete = canDelete;
    }

    /// <summary>
    /// Use FrameworkAccessType legacy framework table to read specific access.
    /// Full access is also represented if that is what user has on e.g. admin access level.
    /// </summary>
    public static readonly CrudAccess FullAccess = new CrudAccess(true, true, true, true);
    public static readonly CrudAccess ReadOnly = new CrudAccess(false, true, false, false);
    public static readonly CrudAccess NoAccess = new CrudAccess(false, false, false, false);
  }
}
