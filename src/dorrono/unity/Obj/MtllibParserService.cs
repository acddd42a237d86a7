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
			HashSet<string> hashSet = new HashSet<string>();
			string s = null;
			using (FileStream fileStream = new FileStream(matlibFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				using (StreamReader streamReader = new StreamReader(fileStream, Encoding.UTF8, true, 128))
				{
					while ((s = streamReader.ReadLine()) != null)
					{
						Match match = Regex.Match(s, "^(map_Kd|map_Ka) (.*)$");
						if (match.Success)
						{
							hashSet.Add(match.Groups[2].Value);
						}
					}
					return hashSet;
				}
			}
		}
	}
}
