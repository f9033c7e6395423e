using Qualeria.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Qualeria.Calculation.Common
{
    /// <summary>
    /// The code a user picked for a post or an element from a code table, stored as XML with the
    /// item. An element's selection also holds the selections of the posts under it.
    /// </summary>
    public class CodeUserSelection
    {
        public string Code { get; set; }

        public bool IsImportedFromVersion2009 { get; set; }

        public List<CodeUserSelection> Posts { get; set; } = new List<CodeUserSelection>();

        public bool IsValid => !string.IsNullOrEmpty(Code);

        /// <summary>
        /// Reads a stored selection; no XML gives an empty selection. A post's selection has no posts.
        /// </summary>
        public static CodeUserSelection Load(XElement xml, bool isPost)
        {
            var selection = xml == null ? new CodeUserSelection() : XmlUtils.DeSerializeXml<CodeUserSelection>(xml);
            if (isPost || selection.Posts == null)
            {
                selection.Posts = new List<CodeUserSelection>();
            }
            return selection;
        }
    }
}
