/*
 * Plain request-shape classes for a table query. Each Query picks values of one variable code
 * through a filter, and Response names the wanted output format. Property names are lower-case so
 * they serialize to the same keys.
 */
using System.Collections.Generic;

namespace Qualeria.Integration.Registers.Ssb
{
    public class Selection
    {
        public string filter { get; set; }
        public List<string> values { get; set; }
    }

    public class Query
    {
        public string code { get; set; }
        public Selection selection { get; set; }
    }

    public class Response
    {
        public string format { get; set; }
    }

    public class QueryRoot
    {
        public List<Query> query { get; set; }
        public Response response { get; set; }
    }
}
