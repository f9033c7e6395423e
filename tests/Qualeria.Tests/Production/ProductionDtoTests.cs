/*
 * Tests the derived totals of the production DTOs, where a production sums its items, periods,
 * invoices, hour registrations and payment plan. NewProduction builds the setup whose numbers the
 * assertions trace. It has two leaf items that bear cost, plus an optional leaf and a group item
 * that don't count. It also has two periods added out of number order, two invoices, two hour
 * entries and a plan of two fixed payments.
 */
using System.Collections.Generic;
using System.Linq;
using Qualeria.Production.Common.Dtos;
using Xunit;
using ProductionDto = Qualeria.Production.Common.Dtos.Production;

namespace Qualeria.Tests.Production
{
    public class ProductionDtoTests
    {
        private static Period NewPeriod( ProductionDto production, int number, decimal invoicable, decimal holdback, params (decimal FullCost, decimal SalesPrice)[] progress )
        {
            // Each progress item points back to its period, as each invoice line below points back
            // to its invoice.
            var period = new Period { Number = number, Production = production, TotalInvoicableAmount = invoicable, TotalHoldbackAmount = holdback };
            period.ProgressItems.AddRange( progress.Select( p => new ProgressItem { FullCost = p.FullCost, SalesPrice = p.SalesPrice, Period = period } ) );
            return period;
        }

        private static Invoice NewInvoice( InvoiceTypes type, params decimal[] amounts )
        {
            var invoice = new Invoice { InvoiceType = type };
            invoice.Lines.AddRange( amounts.Select( a => new InvoiceLine { Amount = a, Invoice = invoice } ) );
            return invoice;
        }

        private static ProductionDto NewProduction()
        {
            var production = new ProductionDto();
            var leaf = new ProductionItem { IsLeaf = true, Quantity = 10, UnitFullCost = 8, UnitSalesPrice = 10, ProgressInPeriod = 1 };
            // Progress already recorded, 4 of the quantity 10, which counts as locked.
            leaf.ProgressItems.Add( new ProgressItem { Progress = 4 } );
            production.Items.Add( leaf.Id, leaf );
            // 3 × 3.3333 = 9.9999, which the full cost total counts as 10.
            var rounded = new ProductionItem { IsLeaf = true, Quantity = 3, UnitFullCost = 3.3333m, UnitSalesPrice = 5 };
            production.Items.Add( rounded.Id, rounded );
            var optional = new ProductionItem { IsLeaf = true, IsOptional = true, Quantity = 1, UnitFullCost = 1000, UnitSalesPrice = 1000 };
            production.Items.Add( optional.Id, optional );
            var group = new ProductionItem { IsLeaf = false, Quantity = 1, UnitFullCost = 500, UnitSalesPrice = 500 };
            production.Items.Add( group.Id, group );

            // Period 2 is added before period 1 and has a negative holdback of -1.
            production.Periods.Add( NewPeriod( production, 2, 25, -1, ( 20, 25 ) ) );
            production.Periods.Add( NewPeriod( production, 1, 57.5m, 5.75m, ( 40, 50 ), ( 5, 7.5m ) ) );

            production.Invoices.Add( NewInvoice( InvoiceTypes.SupplierInvoice, 30, 12.5m ) );
            production.Invoices.Add( NewInvoice( InvoiceTypes.SubContractorChange, 10 ) );

            production.HourRegistrations.Add( new HourRegistration { Hours = 7.5f } );
            production.HourRegistrations.Add( new HourRegistration { Hours = 2 } );

            production.PaymentPlan = new PaymentPlan { Mode = PaymentMode.ByFixedAmounts, ContractSum = 115 };
            production.PaymentPlan.Payments.Add( new Payment { Number = 1, AmountToInvoice = 60 } );
            production.PaymentPlan.Payments.Add( new Payment { Number = 2, AmountToInvoice = 55 } );
            return production;
        }

        [Fact]
        public void Production_SumsItsCostBearingItemsPeriodsInvoicesAndHours()
        {
            var production = NewProduction();

            // The optional leaf and the group item are left out of the item totals.
            Assert.Equal( 2, production.CostBearingItems.Count() );
            // 80 + 10 full cost; the sales price is 100 + 15.
            Assert.Equal( 90m, production.TotalFullCost );
            Assert.Equal( 115m, production.TotalSalesPrice );
            // Sums all invoice lines, 30 + 12.5 + 10; hours are not part of it.
            Assert.Equal( 52.5m, production.TotalActualCost );
            // Planned cost sums the periods' progress full costs, 20 + 40 + 5; revenue sums their
            // sales prices, 25 + 50 + 7.5; profit is 82.5 - 52.5.
            Assert.Equal( 65m, production.TotalPlannedCost );
            Assert.Equal( 82.5m, production.TotalRevenue );
            Assert.Equal( 30m, production.TotalProfit );
            // 5.75 - 1: the negative holdback is summed here but doesn't raise period 2's invoiced
            // amount, so 57.5 - 5.75 + 25 = 76.75.
            Assert.Equal( 4.75m, production.TotalHoldbackAmounts );
            Assert.Equal( 76.75m, production.TotalActualInvoicedAmount );
            Assert.Equal( 9.5f, production.TotalHours );

            var leaf = production.Items.Values.First();
            Assert.Equal( 4, leaf.ProgressLocked );
            // The locked 4 plus this period's 1 gives 5, which is 50 percent of the quantity 10;
            // the period's 1 alone is 10 percent.
            Assert.Equal( 5, leaf.TotalProgress );
            Assert.Equal( 50, leaf.ProgressPercentage );
            Assert.Equal( 10, leaf.ProgressInPeriodePercentage );

            Assert.True( production.CanUpdateProgress );
            production.FinalInvoice.IsInvoiced = true;
            // Once the final invoice is marked invoiced, progress can no longer be updated.
            Assert.False( production.CanUpdateProgress );
        }

        [Fact]
        public void Period_InvoicesAfterHoldbackAndAccumulatesEarlierPeriods()
        {
            var production = NewProduction();
            var first = production.Periods.Single( p => p.Number == 1 );
            var second = production.Periods.Single( p => p.Number == 2 );

            // 57.5 less the 5.75 holdback; period 2 keeps its 25 despite its -1 holdback.
            Assert.Equal( 51.75m, first.TotalInvoicedAmount );
            Assert.Equal( 25m, second.TotalInvoicedAmount );
            Assert.Equal( 57.5m, first.TotalProducedAmount );
            Assert.Equal( 51.75m, first.AccumulatedAmount );
            // Accumulation follows period numbers, not list order: 51.75 + 25.
            Assert.Equal( 76.75m, second.AccumulatedAmount );
            Assert.Equal( 60m, first.PaymentAmount );
            // Each period takes the payment that has its number.
            Assert.Equal( 55m, second.PaymentAmount );
        }

        /// <summary>
        /// The payments total 60 + 55 = 115; fixed amounts accept 115.4 but not 120, and progress
        /// mode accepts 120.
        /// </summary>
        [Theory]
        [InlineData( PaymentMode.ByFixedAmounts, 115.4, true )]
        [InlineData( PaymentMode.ByFixedAmounts, 120, false )]
        [InlineData( PaymentMode.ByProgress, 120, true )]
        public void PaymentPlan_IsValidWhenItsPaymentsAddUpToTheContractSum( PaymentMode mode, double contractSum, bool expected )
        {
            var plan = NewProduction().PaymentPlan;
            plan.Mode = mode;
            // Attributes can't hold decimal constants, so the sum arrives as a double.
            plan.ContractSum = (decimal)contractSum;

            Assert.Equal( expected, plan.IsValid );
        }

        [Fact]
        public void InvoicesSubcontractorsAndInvoiceStatus_GiveTheirAmounts()
        {
            var production = NewProduction();
            // The subcontractor gets its own list holding the production's invoices.
            var subcontractor = new Subcontractor { Invoices = new List<Invoice>( production.Invoices ) };

            // 30 + 12.5 from the first invoice's two lines.
            Assert.Equal( 42.5m, production.Invoices[0].TotalAmount );
            Assert.Same( production.Invoices[1], Assert.Single( subcontractor.Changes ) );
            Assert.Same( production.Invoices[0], Assert.Single( subcontractor.NormalInvoices ) );
            // 100 with 40 paid leaves 60.
            Assert.Equal( 60m, new InvoiceStatusDto { TotalAmount = 100, PaidAmount = 40 }.RemainingAmount );
        }
    }
}
