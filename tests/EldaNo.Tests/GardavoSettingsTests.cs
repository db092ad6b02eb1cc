using System.IO;
using System.Xml;
using System.Xml.Serialization;
using EldaNo.Configuration;
using Xunit;

namespace EldaNo.Tests
{
    /// <summary>
    /// These tests read settings with the same serializer and reader settings as GardavoPack: DTDs
    /// prohibited and no resolver.
    /// </summary>
    public class GardavoSettingsTests
    {
        // Reads the settings as GardavoPack does
        private static GardavoSettings Read(Stream stream)
        {
            var serializer = new XmlSerializer(typeof(GardavoSettings));
            var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (var reader = XmlReader.Create(stream, readerSettings))
            {
                return (GardavoSettings)serializer.Deserialize(reader);
            }
        }

        [Fact]
        public void ExamplePackGivesTheTitlesAndTheDefaultTab()
        {
            GardavoSettings settings;
            // The example pack file is read from the test's working directory. It should give one
            // visible default tab.
            using (var stream = File.OpenRead("GardaVoPack.xml"))
            {
                settings = Read(stream);
            }

            Assert.Equal("GardaVo", settings.Title);
            Assert.Equal("GardaVo Example Pack", settings.WindowTitle);
            var tab = Assert.Single(settings.TabItems);
            Assert.Equal("welcome", tab.Id);
            Assert.Equal("Welcome", tab.Title);
            Assert.Equal("GardaVoPack.WelcomePage", tab.TargetType);
            Assert.True(tab.IsDefault);
            Assert.True(tab.IsVisible);
        }

        // MainWindow reads Id with ToLower, Theme and the three window styles as resource keys, and hides a tab only when IsVisible says so
        [Fact]
        public void TabLeftOutOfTheXmlKeepsItsDefaults()
        {
            // The tab gives only a Title, so Id, Theme, IsVisible and IsDefault must keep their
            // constructor defaults, and the three style strings stay empty rather than null.
            const string xml = "<GardavoSettings><TabItems><TabItem><Title>Bare</Title></TabItem></TabItems></GardavoSettings>";
            var settings = Read(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)));

            var tab = Assert.Single(settings.TabItems);
            Assert.Equal("", tab.Id);
            Assert.Equal("", tab.Theme);
            Assert.True(tab.IsVisible);
            Assert.False(tab.IsDefault);
            Assert.Equal("", settings.TopRectStyle);
            Assert.Equal("", settings.BottomRectStyle);
            Assert.Equal("", settings.TitleStyle);
        }
    }
}
