using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Qualeria.Utilities
{
    /// <summary>
    /// A NotifyObject that marks itself dirty whenever it announces a change, until IsDirty is
    /// cleared again (after loading or saving).
    /// </summary>
    public abstract class DirtyNotifier : NotifyObject
    {
        [XmlIgnore]
        [IgnoreDataMember]
        public bool IsDirty { get; set; }

        protected override void SendPropertyChanged( string propertyName )
        {
            IsDirty = true;
            base.SendPropertyChanged( propertyName );
        }
    }
}
