using System.Collections.ObjectModel;
using System.Windows.Media;
using Wizard;

namespace BrataVia.ViewModels
{
	/// <summary>
	/// What the wizard window binds to: its pages, title, icon and busy state.
	/// </summary>
	public interface IWizardWindowViewModel
	{
		ObservableCollection<IPage> Pages { get; }

		string Title { get; }

		ImageSource Icon { get; }

		bool IsBusy { get; }
	}
}
