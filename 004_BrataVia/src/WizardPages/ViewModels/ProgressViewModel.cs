/*
 * Base for progress pages: a Caliburn Screen that must supply its own navigation handling.
 */
using Caliburn.Micro;
using System.Runtime.CompilerServices;
using Wizard;

namespace BrataVia.WizardPages.ViewModels
{
    internal abstract class ProgressViewModel : Screen, IPage
    {
        public abstract void OnNavigatedTo(INavigationContext navigationContext);
    }
}
