using System;
using System.Collections.Generic;
using System.Linq;
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Interfaces;

namespace Qualeria.Calculation.Common.Utils
{
    public class CostSplitter
    {
        public CostSplitter()
        {
        }

        public SplittedCosts SplitCosts(IEnumerable<ICalculationEdge> edges, string prefix)
        {
            SplittedCosts ret = new SplittedCosts(prefix);

            if (edges.Any())
            {
                ret.MarkupMaterial = edges.First().CalculationSettings.ProfitMaterial ?? 0;
                ret.MarkupSalary = edges.First().CalculationSettings.ProfitSalary ?? 0; ;
                ret.MarkupSubContractor = edges.First().CalculationSettings.ProfitSubContractor ?? 0;

                // Kollar varje root separat pga att olika ska hanteras lite olika beroende på om det är bjälklag, yttervägg etc.
                foreach (var edge in edges.Where(i => !i.Target.Optional))
                {
                    IEnumerable<ICalculationEdge> prePosts;

                    // Inventering har ingen produkt.
                    // Hoppar vi över root så hamnar mängden inte med  utan specen blir fel (är mitt i en grupp med flera andra arbetsmoment.)
                    // Enda sättet det ska funka är att gå på posten. Jag går på posten nedan men då kommer även influtande förbrukningar med. Men de blir 0.
                    if(edge.Target.IsPost())
                    {
                        prePosts = new ICalculationEdge[] { edge };
                    }
                    // Speciellt för grupp edges, vi tar pre-posts nedåt i hierarkin från gruppen.
                    else if (edge.Target.IsGroup())
                    {
                        prePosts = edge.Target.OutEdges.SelectMany(e => (e.Target.OutEdges)).ToList();
                    }
                    else
                    {
                        prePosts = edge.Target.OutEdges;
                    }

                    foreach (var edgePost in prePosts.Where(e => e.Target is ICalculationItemWithNumber && !e.Target.Optional && !e.Source.Optional).OrderBy(a => (a.Target as ICalculationItemWithNumber).Number))
                    {
                        CollectDataForPostAndResource(edgePost, ret);
                    }
                }
            }

            return ret;
        }

        private void CollectDataForPostAndResource(ICalculationEdge edgePost, SplittedCosts result)
        {
            var quantitySum = edgePost.QuantitySum;

            if (edgePost.Target.OutEdges.Any()) // Om Post
            {
                foreach (var r in edgePost.Target.OutEdges.OrderBy(a => a.Target.Name))
                {
                    switch (((IResource)r.Target).Kind)
                    {
                        case ResourceKind.Salary:
                            
                            result.SalaryCosts += r.FullCost; // Antag att summa ska användas, med tanke på ändring av timmar
                            result.WorkHours += r.Consumption;
                            break;
                        case ResourceKind.SubContractor:
                            result.SubContractorCosts += r.FullCost; // Antar att summa ska användas, med tanke på ändring av timmar
                            break;
                        case ResourceKind.Machine:
                            result.MachineCosts += r.FullCost; // Antar att summa ska användas, med tanke på ändring av timmar
                            break;
                        case ResourceKind.Material:
                        case ResourceKind.FasteningMaterial:
                        case ResourceKind.Door:
                        case ResourceKind.Window:
                        case ResourceKind.Insulation:
                        case ResourceKind.Timber:
                        case ResourceKind.Plate:
                        case ResourceKind.List:
                        case ResourceKind.Roofing:
                            result.MaterialCosts += r.FullCost;
                            break;
                        case ResourceKind.SupportingMaterial:
                            result.HelpMaterialCosts += r.FullCost;
                            break;
                        case ResourceKind.InternalSubContractor:
                            result.SubContractorCosts += r.FullCost;
                            break;
                        default: // Other
                            result.MiscCosts += r.FullCost;
                            break;
                    }

                    result.FullCost += r.FullCost;
                }
            }
            else
            {
                if (edgePost.Target.IsResource() && ((IResource)edgePost.Target).Kind == ResourceKind.InternalSubContractor)
                {
                    result.SubContractorCosts += edgePost.FullCost;
                    result.FullCost += edgePost.FullCost;
                }
                else
                {
                    if (edgePost.CalculationSettings.Type == CalculationType.Post)
                    {
                        // Specfallet där vi kan ha en resurs med noll kostnad i resursmängden
                        result.FullCost += edgePost.FullCost;
                    }
                    else if (((IHaveRate)(edgePost.Target)).Rate != 0) // Dessa bör inte resultera med en Post i Specen
                    {
                        if (edgePost.Target.IsSalary())
                        {
                            result.SalaryCosts += edgePost.FullCost;
                            result.WorkHours += edgePost.Consumption;
                        }
                        else
                        {
                            result.SubContractorCosts += edgePost.FullCost;
                        }
                        result.FullCost += edgePost.FullCost;
                    }
                }
            }
        }
    }

    public class SplittedCosts
    {
        public IEnumerable<ICalculationEdge> RootEdges { get; set; }
        public double MaterialCosts { get; set; }
        public double MiscCosts { get; set; }
        public double SalaryCosts { get; set; }
        public double SubContractorCosts { get; set; }

        public double MachineCosts { get; set; }

        public double HelpMaterialCosts { get; set; }

        public double FullCost { get; set; }

        public double WorkHours { get; set; }

        public double OtherCosts
        {
            get
            {
                return MiscCosts + MachineCosts + HelpMaterialCosts;
            }
        }

        public double MarkupMaterial { get; set; }
        public double MarkupSalary { get; set; }
        public double MarkupSubContractor { get; set; }
        public string Prefix { get; set; }

        public SplittedCosts(string prefix)
        {
            Prefix = prefix;
        }
    }
}
