/*
 * Makes embedded dependencies usable: hooks Costura's assembly loader, then writes the x64 SQLite
 * native library next to the App Center assembly.
 */
namespace AppTelemetry
{
	using System.IO;
	using Costura;
	using Microsoft.AppCenter;

	internal static class EmbeddedAssemblies
	{
		public static void Extract()
		{
			AssemblyLoader.Attach();

			ExtractNativeLibraries();
		}

		private static void ExtractNativeLibraries()
		{
			var appCenterPath = Path.GetDirectoryName(typeof(AppCenter).Assembly.Location);

			// Dependency of Microsoft.AppCenter.Storage.Sqlite
			var sqlitePath = Path.Combine(
				appCenterPath, @"runtimes", @"win-x64", @"native", @"e_sqlite3.dll");

			// An existing file is kept as is, so extraction happens once per directory.
			if (File.Exists(sqlitePath))
			{
				return;
			}

			Directory.CreateDirectory(Path.GetDirectoryName(sqlitePath));

			// Built from the namespace, for example
			// AppTelemetry.Resources.e_sqlite3.x64.e_sqlite3.dll.
			var resourceName = typeof(EmbeddedAssemblies).Namespace + ".Resources.e_sqlite3.x64.e_sqlite3.dll";

			using (var source = typeof(EmbeddedAssemblies).Assembly.GetManifestResourceStream(resourceName))
			using (var destination = File.OpenWrite(sqlitePath))
			{
				source.CopyTo(destination);
			}
		}
	}
}
