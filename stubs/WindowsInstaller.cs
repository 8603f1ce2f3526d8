// Stand-in for the Windows Installer COM library (WindowsInstaller.Installer), which is not on
// this machine: the two interfaces ProductInformation reads, so that it compiles. There is no COM
// here, so Type.GetTypeFromProgID("WindowsInstaller.Installer") finds nothing to create.
namespace WindowsInstaller
{
	public interface Installer
	{
		StringList get_RelatedProducts(string upgradeCode);

		string this[string product, string attribute] { get; }
	}

	public interface StringList
	{
		int Count { get; }

		string this[int index] { get; }
	}
}
