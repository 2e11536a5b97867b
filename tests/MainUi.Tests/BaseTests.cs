using System;
using System.IO;
using AppContext;
using Xunit;

namespace MainUi.Tests
{
    /// <summary>The encrypted settings files (view overrides, filter exports) rest on XmlSerialize.</summary>
    public class XmlSerializeTests
    {
        public class SampleSettings : XmlSerialize
        {
            public string Name { get; set; }

            public int Count { get; set; }

            public static SampleSettings Load(string path) => LoadCrypto<SampleSettings>(path);

            public static SampleSettings LoadString(string text) => LoadFromStringCrypto<SampleSettings>(text);
        }

        [Fact]
        public void EncryptedFileRoundTripsAndIsNotPlainText()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                new SampleSettings { Name = "风管过滤器", Count = 3 }.SaveAsCrypto(path);

                Assert.DoesNotContain("风管过滤器", File.ReadAllText(path));
                var loaded = SampleSettings.Load(path);
                Assert.Equal("风管过滤器", loaded.Name);
                Assert.Equal(3, loaded.Count);
                Assert.Equal(path, loaded.FilePath);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void EncryptedStringRoundTrips()
        {
            var text = new SampleSettings { Name = "a", Count = 7 }.SaveToStringCrypto();
            Assert.Equal(7, SampleSettings.LoadString(text).Count);
        }

        [Fact]
        public void MissingFileThrows()
        {
            Assert.Throws<FileNotFoundException>(() => SampleSettings.Load(Path.Combine(Path.GetTempPath(), "none-" + Guid.NewGuid())));
        }
    }
}
