using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Zenrenor.Weigh.Tests
{
    /// <summary>
    /// Every text the program asks Language.getInfo for stands in both language files the program ships. The files are
    /// read as XML: ResXResourceSet, which the program uses, cannot run here.
    /// </summary>
    public class LanguageFilesTests
    {
        private static string ProgramFolder()
        {
            var folder = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(folder.FullName, "src", "TR", "Zenrenor", "Weigh")))
                folder = folder.Parent;
            return Path.Combine(folder.FullName, "src", "TR", "Zenrenor", "Weigh");
        }

        [Theory]
        [InlineData("Resource-en-US.resx")]
        [InlineData("Resource-es-MX.resx")]
        public void EveryKeyTheProgramReadsHasAText(string file)
        {
            var texts = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "Languages", file)).Root
                .Elements("data").ToDictionary(d => (string)d.Attribute("name"), d => (string)d.Element("value"));

            var keys = Directory.EnumerateFiles(ProgramFolder(), "*.cs", SearchOption.AllDirectories)
                .SelectMany(f => Regex.Matches(System.IO.File.ReadAllText(f), @"Language\.getInfo\(""([^""]+)""\)").Select(m => m.Groups[1].Value))
                .Distinct().ToList();

            Assert.NotEmpty(keys);
            Assert.Empty(keys.Where(k => !texts.TryGetValue(k, out var text) || string.IsNullOrWhiteSpace(text)));
        }
    }
}
