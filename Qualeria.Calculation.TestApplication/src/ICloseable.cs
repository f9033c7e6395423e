/*
 * Declares a single Close operation that any implementing type must provide.
 */
namespace Qualeria.Calculation.TestApplication
{
    public interface ICloseable
    {
        void Close();
    }
}
