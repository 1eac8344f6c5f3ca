/*
 * Loads an INI-style text file from a resource once, at construction, and keeps its entries in one
 * flat dictionary that the typed getters query. Read builds keys of the form "[section]key" in
 * lower case. Lookups therefore ignore the case of the section and key names, but values keep
 * their case. Each getter lowercases its arguments the same way and returns its fallback when the
 * key is missing or its text does not parse.
 */
using System.Collections.Generic;
using System.IO;
using CitizenFX.Core;
using CitizenFX.Core.Native;

namespace Config.Reader
{
    public class iniconfig
    {
		/// <summary>
		/// Maps the lowercased "[section]key" to the trimmed value text. Repeated keys are stored
		/// under "-2", "-3" suffixes.
		/// </summary>
		private Dictionary<string, string> dict = new Dictionary<string, string>();

		public iniconfig(string resourceName, string file)
		{
			Read(resourceName, file);
		}

		private void Read(string resourceName, string file)
		{
			// A null or empty result leaves the dictionary empty, so every getter returns its
			// fallback.
			string data = Function.Call<string>(Hash.LOAD_RESOURCE_FILE, resourceName, file);
			if (data != null && data != string.Empty)
			{
				using(var reader = new StringReader(data))
				{
					string line = null;
					// Entries that appear before any section header are stored under "[]key".
					string currentSection = "";
					while((line = reader.ReadLine()) != null)
					{
						line = line.Trim();
						if (line.Length == 0)
						{
							continue;
						}
						if (line.StartsWith(";"))
						{
							continue;
						}
						if (line.StartsWith("[") && line.Contains("]"))
						{
							// Takes the text between '[' and the first ']' and trims it, so "[
							// Locales ] x" gives the section "Locales".
							currentSection = line.Substring(1, line.IndexOf(']') - 1).Trim();
						}
						else if (line.Contains("="))
						{
							// Splits at the first '=', so a value may itself contain '='. Lines
							// that are neither a header nor contain '=' are ignored.
							var key = line.Substring(0, line.IndexOf('=')).Trim();
							var value = line.Substring(line.IndexOf('=') + 1).Trim();

							string rkey = string.Format("[{0}]{1}", currentSection, key).ToLower();
							if (dict.ContainsKey(rkey))
							{
								// count starts at 1 and is pre-incremented, so the second "[a]b"
								// is stored as "[a]b-2" and the third as "[a]b-3". The getters
								// only look up the unsuffixed key, so they return the first
								// occurrence.
								int count = 1;
								while(true)
								{
									string rrkey = string.Format("{0}-{1}", rkey, ++count);
									if (!dict.ContainsKey(rrkey))
									{
										dict.Add(rrkey, value);
										break;
									}
								}
							}
							else
							{
								dict.Add(rkey, value);
							}
						}
					}
				}
			}
		}

		public string GetStringValue(string section, string key, string fallBack)
		{
			section = section.ToLower();
			key = key.ToLower();
			if (dict.ContainsKey("[" + section + "]" + key))
			{
				return dict["[" + section + "]" + key];
			}
			return fallBack;
		}

		public double GetDoubleValue(string section, string key, double fallBack)
		{
			section = section.ToLower();
			key = key.ToLower();
			if (dict.ContainsKey("[" + section + "]" + key))
			{
				double output;
				// TryParse without a culture argument uses the current culture's number format.
				// Unparsable text yields the fallback, as in the other numeric getters.
				if (double.TryParse(dict["[" + section + "]" + key], out output))
				{
					return output;
				}
				return fallBack;
			}
			return fallBack;
		}

		public float GetFloatValue(string section, string key, float fallBack)
		{
			section = section.ToLower();
			key = key.ToLower();
			if (dict.ContainsKey("[" + section + "]" + key))
			{
				float output;
				if (float.TryParse(dict["[" + section + "]" + key], out output))
				{
					return output;
				}
				return fallBack;
			}
			return fallBack;
		}

		public int GetIntValue(string section, string key, int fallBack)
		{
			section = section.ToLower();
			key = key.ToLower();
			if (dict.ContainsKey("[" + section + "]" + key))
			{
				int output;
				if (int.TryParse(dict["[" + section + "]" + key], out output))
				{
					return output;
				}
				return fallBack;
			}
			return fallBack;
		}

		public bool GetBoolValue(string section, string key, bool fallBack)
		{
			section = section.ToLower();
			key = key.ToLower();
			if (dict.ContainsKey("[" + section + "]" + key))
			{
				bool output;
				// bool.TryParse accepts "true" or "false" in any letter case; other text such as
				// "1" returns the fallback.
				if (bool.TryParse(dict["[" + section + "]" + key], out output))
				{
					return output;
				}
				return fallBack;
			}
			return fallBack;
		}
	}
}
