/*
 * Groups calculations under a project record with site and plot details. Calculations is
 * read-only, so callers add to it through AddCalculation.
 */
using System.Collections.Generic;
using Qualeria.Calculation.Common.Contact.Interfaces;
using System;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface ICalculationProject
    {
        IEnumerable<ICalculation> Calculations { get; }
        bool IsTemplateProject { get; }
        IProject Project { get; set; }
        void AddCalculation(ICalculation calculation);

        Guid ID { get; set; }

        Guid? LastCalculationID { get; set; }

        String ConstructionCity { get; set; }

        String Municipality { get; set; }

        String MunicipalityNo { get; set; }

        IContact Developer { get; set; }
        
        /// <summary>
        /// Contact is annotated nullable while Developer is not, so only Contact is expected to be
        /// absent.
        /// </summary>
        IContact? Contact { get; set; }


        String ConstructionAdresss { get; set; }

        String ConstructionZipCode { get; set; }

        String LandNo { get; set; }

        String TitleNo { get; set; }

        String LesseeNo { get; set; }

        String SectionNo { get; set; }

        void SendAllPropertiesChanged();
    }
}
