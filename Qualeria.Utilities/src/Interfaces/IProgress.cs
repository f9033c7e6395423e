using System;

namespace Qualeria.Utilities.Interfaces
{
    /// <summary>
    /// A piece of work that reports its progress while WorkerMethod runs.
    /// </summary>
    public interface IProgress
    {
        event Action<ProgressEventArgs> Progress;

        void WorkerMethod();
    }
}
