/*
 * Caliburn.Micro screen that holds the wizard window's page collection, title, icon and busy flag.
 * Each setter goes through Set, which raises a property-change notification for bindings. IsBusy
 * can be set only within this assembly, where the wizard pages switch it around license flow
 * steps.
 */
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using Caliburn.Micro;
using IxdefenLicense.Flow;
using BrataVia.Library;
using Wizard;

namespace BrataVia.ViewModels
{
	internal class WizardWindowViewModel : Screen, IWizardWindowViewModel
	{
		public ObservableCollection<IPage> Pages { get; } = new PagesCollection<IPage>();

		public string Title
		{
			get => _title;
			set => Set(ref _title, value);
		}

		public ImageSource Icon
		{
			get => _icon;
			set => Set(ref _icon, value);
		}

		public bool IsBusy
		{
			get => _isBusy;
			internal set => Set(ref _isBusy, value);
		}

		protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
		{
			await base.OnDeactivateAsync(close, cancellationToken);
		}

		private string _title;
		private ImageSource _icon;
		private bool _isBusy;
	}
}
