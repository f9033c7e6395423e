/*
 * Carries the outcome of a file-handler lookup: the start info to launch (null when none was
 * found), a ProcessStatus, any caught exception and the extension looked up.
 */
using System.Diagnostics;

namespace Qualeria.Utilities
{
    public class ZenvoriaProcessInfo
    {
        public ProcessStartInfo Process { get; set; }

        public ProcessStatus Status { get; set; }

        public System.Exception Exception { get; set; }
        public string Extension { get; set; }

        public ZenvoriaProcessInfo()
        {
        }

        public ZenvoriaProcessInfo( ProcessStartInfo process, ProcessStatus status )
        {
            Process = process;
            Status = status;
        }

        /// <summary>
        /// Both wider constructors chain to the two-argument one and then add their extra fields.
        /// </summary>
        public ZenvoriaProcessInfo( ProcessStartInfo process, ProcessStatus status, System.Exception exception ) : this( process, status )
        {
            Exception = exception;
        }

        public ZenvoriaProcessInfo( ProcessStartInfo process, ProcessStatus status, System.Exception exception, string extension ) : this( process, status )
        {
            Exception = exception;
            Extension = extension;
        }
    }
}
