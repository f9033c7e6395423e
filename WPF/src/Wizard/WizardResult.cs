namespace WPF.Wizard
{
    /// <summary>
    /// The outcome a wizard page sets; its page mapping routes each result to the next page. A
    /// page whose result has no route is final; GuideNextPlusFinish allows both Next and Finish.
    /// </summary>
    public enum WizardResult
    {
        None,
        One,
        GuideNextPlusFinish
    }
}
