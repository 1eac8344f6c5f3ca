/*
 * Writes a settings.ini into a new temporary resource folder and checks the reading rules this
 * test expects of iniconfig: lines starting with ';' are skipped, names are trimmed and matched in
 * any case, the first of two equal keys wins, text after the first '=' is kept whole, and a bad
 * number or a missing file gives the default.
 */
using System.IO;
using CitizenFX.Core;
using Config.Reader;
using Xunit;

public class IniConfigTests
{
	[Fact]
	public void ReadsTheRulesOfTheSettingsFile()
	{
		var folder = Directory.CreateTempSubdirectory().FullName;
		Directory.CreateDirectory(Path.Combine(folder, JobTests.Resource));
		File.WriteAllText(Path.Combine(folder, JobTests.Resource, "settings.ini"),
			"; Hidden=1\n[Settings]\n  Name = First \nname=Second\nPair=a=b\nCount=x\nFlag=TRUE\n[other]junk\nName=Other\n");
		new GameHost(folder, JobTests.Resource);
		var config = new iniconfig(JobTests.Resource, "settings.ini");

		Assert.Equal("skipped", config.GetStringValue("", "; Hidden", "skipped"));
		Assert.Equal("First", config.GetStringValue("SETTINGS", "NAME", "none"));
		Assert.Equal("a=b", config.GetStringValue("settings", "pair", "none"));
		Assert.Equal(7, config.GetIntValue("settings", "count", 7));
		Assert.True(config.GetBoolValue("settings", "flag", false));
		Assert.Equal("Other", config.GetStringValue("other", "name", "none"));
		Assert.Equal("fallback", new iniconfig(JobTests.Resource, "missing.ini").GetStringValue("settings", "name", "fallback"));
	}
}
