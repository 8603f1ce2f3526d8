namespace Wizard
{
    /// <summary>
    /// State of a navigation button as a page sets it. Visible shows the button and lets it be used,
    /// as Enabled does.
    /// </summary>
    public enum NavigationElementState
    {
        Enabled,
        Disabled,
        Hidden,
        Visible
    }
}
