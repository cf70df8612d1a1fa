/*
 * Checks that the page named by StartupUri in the EwokEVK App.xaml on disk was compiled into the
 * program: it turns that URI into the expected BAML resource name and looks for it among the keys
 * of the assembly's EwokEVK.g.resources.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Resources;
using System.Xml.Linq;
using Xunit;

namespace SensorModel.Tests
{
    public class StartTests
    {
        [Fact]
        public void ThePageThatAppXamlStartsIsACompiledPageOfTheProgram()
        {
            // The test runs in tests/SensorModel.Tests/bin/Debug/net48.
            string appXaml = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../EwokEVK/src/EwokEVK/App.xaml");
            string startupUri = XDocument.Load(appXaml).Root.Attribute("StartupUri").Value;

            // WPF resolves the startup URI against the application root and loads that page's BAML.
            string page = Path.ChangeExtension(startupUri.TrimStart('/'), ".baml").ToLowerInvariant();
            var program = typeof(CsvDisplay.CsvFile).Assembly;
            using (var pages = new ResourceReader(program.GetManifestResourceStream("EwokEVK.g.resources")))
                Assert.Contains(page, pages.Cast<DictionaryEntry>().Select(entry => (string)entry.Key));
        }
    }
}
