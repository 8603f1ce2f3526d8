// Stand-in for Costura.Fody's AssemblyLoader, which Costura weaves into an assembly at build time.
// Attach resolves an assembly that is not found on disk from a resource named
// costura.<name>.dll in any loaded assembly.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Costura
{
	public static class AssemblyLoader
	{
		private static int _attached;

		public static void Attach()
		{
			if (Interlocked.Exchange(ref _attached, 1) == 1)
			{
				return;
			}

			AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
			{
				var resourceName = "costura." + new AssemblyName(e.Name).Name.ToLowerInvariant() + ".dll";
				foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
				{
					var name = assembly.GetManifestResourceNames().FirstOrDefault(n => n.Equals(resourceName, StringComparison.OrdinalIgnoreCase));
					if (name == null)
					{
						continue;
					}

					using (var stream = assembly.GetManifestResourceStream(name))
					using (var bytes = new MemoryStream())
					{
						stream.CopyTo(bytes);
						return Assembly.Load(bytes.ToArray());
					}
				}

				return null;
			};
		}
	}
}
