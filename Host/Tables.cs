// The project's own tables: Tables/<Name>.json is stored through the game's Crypt as
// Resources/Encrypted/<Name>.bytes, the form Util.LoadFromEnctyptedJson reads.
using System;
using System.IO;

namespace Host
{
	static class Tables
	{
		public static int Encrypt(string sourceDir, string targetDir)
		{
			Directory.CreateDirectory(targetDir);
			foreach (string src in Directory.GetFiles(sourceDir, "*.json"))
			{
				string dst = Path.Combine(targetDir, Path.GetFileNameWithoutExtension(src) + ".bytes");
				int error = 0;
				using (FileStream input = File.OpenRead(src))
				using (FileStream output = File.Create(dst))
				{
					if (!Crypt.Encrypt(input, output, ref error))
					{
						Console.Error.WriteLine(src + ": error " + error);
						return 1;
					}
				}
				Console.WriteLine(src + " -> " + dst);
			}
			return 0;
		}
	}
}
