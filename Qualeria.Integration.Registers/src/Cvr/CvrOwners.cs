/*
 * Holds the name of a single company owner.
 */
namespace Qualeria.Integration.Registers.Cvr
{
    public class CvrOwners
    {
        public string Name { get; set; }
    }
}
