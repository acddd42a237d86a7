/*
 * Reads an MTL material library line by line and collects the texture file names that its diffuse
 * and ambient maps refer to.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace dorrono.unity.Obj
{
	public class MtllibParserService
	{
		public HashSet<string> FindMaterialsInMatlibFile(string matlibFile)
		{
			HashSet<string> materialFiles = new HashSet<string>();
			string line = null;
			using (FileStream fileStream = new FileStream(matlibFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				using (StreamReader streamReader = new StreamReader(fileStream, Encoding.UTF8, true, 128))
				{
					while ((line = streamReader.ReadLine()) != null)
					{
						// Needs exactly one space after the keyword and keeps the rest of the line
						// as it is, so "map_Kd tex/wood.png" yields "tex/wood.png"; the set drops
						// repeats.
						Match match = Regex.Match(line, "^(map_Kd|map_Ka) (.*)$");
						if (match.Success)
						{
							materialFiles.Add(match.Groups[2].Value);
						}
					}
					return materialFiles;
				}
			}
		}
	}
}
