namespace Qualeria.Calculation.Common.Dtos
{
}
