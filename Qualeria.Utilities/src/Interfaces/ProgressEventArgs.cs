using System;

namespace Qualeria.Utilities.Interfaces
{
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Current step
        /// </summary>
        public double CurrentStep { get; set; }
        /// <summary>
        /// Total number of steps if unsure set 0
        /// </summary>
        public double TotalSteps { get; set; }
        /// <summary>
        /// Info abour current state
        /// </summary>
        public string Info { get; set; }
        /// <summary>
        /// Current item being computed (can be null)
        /// </summary>
        public object CurrentItem { get; set; }

        public ProgressEventArgs(string info, double currentStep, object currentItem) : this(info, currentStep, 0, currentItem)
        {
        }

        public ProgressEventArgs(string info, double currentStep, double totalSteps, object currentItem)
        {
            Info = info;
            CurrentStep = currentStep;
            TotalSteps = totalSteps;
            CurrentItem = currentItem;
        }
    }
}
