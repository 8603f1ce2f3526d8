namespace Wizard
{
    /// <summary>
    /// A page of the wizard. It is told each time the wizard arrives at it.
    /// </summary>
    public interface IPage
    {
        void OnNavigatedTo(INavigationContext navigationContext);
    }
}
