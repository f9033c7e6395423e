namespace WPF
{
    /// <summary>
    /// How ZenvoriaAnimProgressDialog shows its text: StaticText leaves it as set, Busy appends
    /// growing dots as the ring turns.
    /// </summary>
    public enum ProgressMode
    {
        StaticText,
        Busy
    }
}
