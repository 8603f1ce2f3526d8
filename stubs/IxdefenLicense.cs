// Stand-in for the maker's licensing library and its licence server, which can't be had here. The
// licence server always refuses. A serial number or activation ID, also one answered again after
// Back, leads to Progress when it is well formed (four groups of five letters or digits joined by
// dashes) and to its own prompt again when not. The request behind Progress is refused: made with
// the serial number, its task faults with "The licence server refused the request." and the next
// element is Start; made with an activation ID, LicenseRequestFailed with requestResult
// InvalidCode. Deactivation starts, then its request fails.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using IxdefenLicense.Flow;

namespace IxdefenLicense
{
	public enum LicenseState
	{
		Invalid,
		Valid,
		Expired,
		BetaExpired
	}

	public enum ExpirationType
	{
		None,
		Trial
	}

	[Flags]
	public enum StandardLicenseFeatures
	{
		None = 0,
		Plugin9 = 1 << 9
	}

	public interface ILicense
	{
		LicenseState State { get; }
		ExpirationType ExpirationType { get; }
		DateTime? ExpirationDate { get; }
		int ActiveFeatures { get; }
		string SerialNumber { get; }
		LicenseFlow CreateFlow(FlowType flowType);
	}

	/// <summary>
	/// The licence of this computer as the stand-in knows it: none has been activated.
	/// </summary>
	public class License : ILicense
	{
		public LicenseState State => LicenseState.Invalid;
		public ExpirationType ExpirationType => ExpirationType.None;
		public DateTime? ExpirationDate => null;
		public int ActiveFeatures => 0;
		public string SerialNumber => null;

		public LicenseFlow CreateFlow(FlowType flowType) => new LicenseFlow(flowType, this);
	}
}

namespace IxdefenLicense.Flow
{
	public enum FlowType
	{
		Activate,
		Reactivate,
		Deactivate
	}

	public enum FlowElement
	{
		Start,
		SerialNumberPrompt,
		ActivationIDPrompt,
		Progress,
		MayNeedInternetConnection,
		LicenseRequestFailed,
		Success
	}

	public enum RequestResult
	{
		Success,
		InvalidCode,
		MaximumActivationsReached,
		NoSeats,
		Expired
	}

	public class LicenseFlow : IDisposable
	{
		private static readonly Regex WellFormedCode = new Regex(@"^[A-Za-z0-9]{5}(-[A-Za-z0-9]{5}){3}$");

		private readonly object _lock = new object();
		private readonly FlowType _flowType;
		private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();
		private FlowElement? _current;
		private string _answeredPrompt;
		private bool _activationIDRequest;
		private bool _disposed;

		internal LicenseFlow(FlowType flowType, ILicense license)
		{
			_flowType = flowType;
			_properties["serialNumber"] = license.SerialNumber;
			_properties["computerID"] = ComputerID();
		}

		public void SetProperty(string name, object value)
		{
			lock (_lock)
			{
				_properties[name] = value;
				_answeredPrompt = name;
			}
		}

		public object GetProperty(string name)
		{
			lock (_lock)
			{
				return _properties.TryGetValue(name, out var value) ? value : null;
			}
		}

		public void Restart()
		{
			lock (_lock)
			{
				_current = null;
				_answeredPrompt = null;
				_activationIDRequest = false;
			}
		}

		public Task<FlowElement?> NextElementAsync() => Task.Run(() => (FlowElement?)Advance());

		public void Dispose() => _disposed = true;

		private FlowElement Advance()
		{
			lock (_lock)
			{
				if (_disposed)
				{
					throw new ObjectDisposedException(nameof(LicenseFlow));
				}

				_current = Next();
				_answeredPrompt = null;
				return _current.Value;
			}
		}

		private FlowElement Next()
		{
			if (_flowType == FlowType.Deactivate)
			{
				if (_current == null)
				{
					return FlowElement.Start;
				}

				throw new InvalidOperationException("The licence server refused the deactivation request.");
			}

			if (_answeredPrompt == "activationID" || _answeredPrompt == "serialNumber")
			{
				if (!IsWellFormed(_answeredPrompt))
				{
					return _answeredPrompt == "activationID" ? FlowElement.ActivationIDPrompt : FlowElement.SerialNumberPrompt;
				}

				_activationIDRequest = _answeredPrompt == "activationID";
				return FlowElement.Progress;
			}

			switch (_current)
			{
				case null:
					return IsWellFormed("serialNumber") ? FlowElement.Progress : FlowElement.SerialNumberPrompt;

				case FlowElement.Progress:
				case FlowElement.Start:
					if (_activationIDRequest)
					{
						_properties["requestResult"] = RequestResult.InvalidCode;
						return FlowElement.LicenseRequestFailed;
					}

					// The online request failed; the element after it is Start.
					_current = FlowElement.LicenseRequestFailed;
					throw new InvalidOperationException("The licence server refused the request.");

				default:
					return FlowElement.Start;
			}
		}

		private bool IsWellFormed(string property) => GetProperty(property) is string code && WellFormedCode.IsMatch(code);

		/// <summary>
		/// This computer's ID: its name hashed into two groups of five hexadecimal digits.
		/// </summary>
		private static string ComputerID()
		{
			var hash = 17L;
			foreach (var ch in Environment.MachineName.ToUpperInvariant())
			{
				hash = (hash * 31 + ch) % 0xFFFFFFFFFF;
			}

			var digits = hash.ToString("X10");
			return digits.Substring(0, 5) + "-" + digits.Substring(5);
		}
	}
}
